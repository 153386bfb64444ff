using Microsoft.Practices.ObjectBuilder2;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

using System.Windows.Media.Animation;

namespace veldania.med.vbecs.Control.Controls.CustComboBox
{
    /// <summary>
    /// Combobox with a data grid popup and typeahead autofiltering.
    /// </summary>
    [DefaultProperty("Columns")]
    [ContentProperty("Columns")]
    public class CustComboBox : ComboBox
    {


        #region Fields
        private const ListSortDirection Direction = ListSortDirection.Ascending;
        private ObservableCollection<DataGridTextColumn> _columns;
        private DataGrid popupDataGrid;
        /// <summary>
        /// Holds the SortMemberPath of each popup column. These are used as the filter properties
        /// when FilterPropertyNames is null, and to size the popup.
        /// </summary>
        private List<string> _dataGridColumnNames;
        private const string partPopupDataGrid = "PART_PopupDataGrid";
        public static DependencyProperty SortPropertyNameField;
        public static DependencyProperty FilterPropertyNamesField;        
        /// <summary>
        /// True while the base selection logic runs. Text it writes then updates _currentText
        /// without refiltering.
        /// </summary>
        private bool _ignoreTextChanged;
        private string _currentText = "";
        public static readonly DependencyProperty IsCaseSensitiveProperty;
        /// <summary>
        /// While true, FilterPredicate lets every item through. It is set during sorting and
        /// between unhooking an old source and hooking a new one.
        /// </summary>
        private bool _isRefresh;
        #endregion


        #region public property
        public string SortPropertyName
        {
            get { return (string)GetValue(SortPropertyNameField); }
            set
            {
                SetValue(SortPropertyNameField, value);
            }
        }
        public string FilterPropertyNames
        {
            get { return (string)GetValue(FilterPropertyNamesField); }
            set
            {
                SetValue(FilterPropertyNamesField, value);
            }
        }

        static CustComboBox()
        {
            SortPropertyNameField =
              DependencyProperty.Register(
                "SortPropertyName",
                typeof(string),
                typeof(CustComboBox));

            FilterPropertyNamesField =
                DependencyProperty.Register(
                "FilterPropertyNames",
                typeof(string),
                typeof(CustComboBox));

            IsCaseSensitiveProperty =
                DependencyProperty.Register(
                "IsCaseSensitive",
                typeof(bool),
                typeof(CustComboBox),
                new UIPropertyMetadata(false));

            // The default style must supply a template containing a DataGrid named
            // PART_PopupDataGrid. Without it, no columns, handlers or popup sizing are set up.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(CustComboBox),
                new FrameworkPropertyMetadata(typeof(CustComboBox)));
        }
        #endregion

        /// <summary>
        /// Default constructor
        /// </summary>
        public CustComboBox()
            : base()
        {
            // Disable the native autosearch since we'll use our own
            // search logic.
            this.IsTextSearchEnabled = false;
        }

        #region "Properties" IsCaseSensitive
        /// <summary>
        /// Gets or sets the IsCaseSensitive
        /// </summary>
        [Description("The way the combo box treats the case sensitivity of typed text.")]
        [Category("AutoFiltered ComboBox")]
        [DefaultValue(true)]
        public bool IsCaseSensitive
        {
            [DebuggerStepThrough]
            get
            {
                return (bool)GetValue(IsCaseSensitiveProperty);
            }
            [DebuggerStepThrough]
            set
            {
                SetValue(IsCaseSensitiveProperty, value);
            }
        }
        #endregion

        /// <summary>
        /// The Columns of this <see cref="CustComboBox"/>.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ObservableCollection<DataGridTextColumn> Columns
        {
            // The collection is created on first access. Its columns are copied into the popup
            // grid only the first time the template is applied, so columns added afterwards never
            // appear there.
            get
            {
                if (_columns == null)
                {
                    _columns = new ObservableCollection<DataGridTextColumn>();
                }

                return _columns;
            }
        }

        #region override methods
        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes
        /// (such as a rebuilding layout pass) call
        /// <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method
        /// is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The grid is looked up and wired only once. Later template applications skip this
            // block.
            if (popupDataGrid == null)
            {
                popupDataGrid = Template.FindName(partPopupDataGrid, this) as DataGrid;
                if (popupDataGrid != null && _columns != null)
                {
                    _dataGridColumnNames = new List<string>();
                    // Each column's SortMemberPath must name a string property on the items,
                    // because filtering and width measurement read it by reflection.
                    _columns.ForEach(p =>
                    {
                        _dataGridColumnNames.Add(p.SortMemberPath);
                        popupDataGrid.Columns.Add(p);
                    });
                
                popupDataGrid.MouseDown +=new MouseButtonEventHandler(popupDataGrid_MouseDown);
                popupDataGrid.SelectionChanged += new SelectionChangedEventHandler(popupDataGrid_SelectionChanged);
                }
                CreateDataGridPopUpLength();
            }

            base.OnApplyTemplate();
            // Removed first, so a template applied again does not hook them twice.
            RemoveHandler(TextBox.TextChangedEvent, new TextChangedEventHandler(OnTextChanged));
            AddHandler(TextBox.TextChangedEvent, new TextChangedEventHandler(OnTextChanged));
            KeyUp -= AutoFilteredComboBox_KeyUp;
            KeyUp += new KeyEventHandler(AutoFilteredComboBox_KeyUp);
            IsTextSearchEnabled = false;
            SortItems();
        }

        /// <summary>
        /// Sizes the popup grid to fit the longest row. For each item, the column values are
        /// joined. A value no longer than its column name plus one is replaced by "V" plus the
        /// column name, so narrow data still leaves room for the header. For example, column "ABO"
        /// with value "A" contributes "VABO". The widest string, prefixed with "VBECSV", is
        /// measured, scaled by 0.75 and widened by the system vertical scroll bar width. A measured
        /// 200 becomes 150 plus the scroll bar width. Nothing happens until both the columns and
        /// ItemsSource are known.
        /// </summary>
        private void CreateDataGridPopUpLength()
        {
            string longestText = "";
            if (_dataGridColumnNames != null && ItemsSource != null)
            {
                foreach (object item in ItemsSource)
                {
                    string rowText = "";
                    _dataGridColumnNames.ForEach(name =>
                    {
                        string columnText = (string)item.GetType().GetProperty(name).GetValue(item) ?? "";
                        if (columnText.Length > (name.Length + 1))
                            rowText += columnText;
                        else
                            rowText = rowText + "V" + name;
                    });
                    if (longestText.Length < rowText.Length)
                        longestText = rowText;
                }

                // The 1x1 bitmap exists only to provide a Graphics object for measuring text.
                using (var bitmap = new System.Drawing.Bitmap(1, 1))
                using (var font = new System.Drawing.Font(FontFamily.Source, (float)this.FontSize,
                                           System.Drawing.GraphicsUnit.Point))
                using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    float textWidth = graphics.MeasureString("VBECSV" + longestText, font).Width;
                    if (popupDataGrid != null)
                        popupDataGrid.Width = (textWidth * .75) + System.Windows.Forms.SystemInformation.VerticalScrollBarWidth;
                }
            }
        }
        


        /// <summary>
        /// Try to filter the text when user pressed the down key with 
        /// opened 
        /// </summary>
        /// <param name="sender">The instance containing the event data.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void AutoFilteredComboBox_KeyUp(object sender, KeyEventArgs e) {
            // Pressing Down while typing with the list open moves focus from the edit box to the
            // combo and selects the first item if nothing is selected.
            if (e.Key == Key.Down && this.IsDropDownOpen && Keyboard.FocusedElement is TextBox) {
                Keyboard.Focus(this);
                if (this.Items.Count > 0) {
                    if (this.SelectedIndex == -1 || this.SelectedIndex == 0) {
                        this.SelectedIndex = 0;
                    }
                }
            }
            if (Keyboard.FocusedElement is TextBox) {
                TextBox aTextBoxWithSelection = e.OriginalSource as TextBox;
                if (aTextBoxWithSelection?.Text.Length == 1 && aTextBoxWithSelection.SelectionLength == 1) {
                    // This is a hack to get around the clutter ComboBox behaviour
                    // when pressing the backspace key on its editable textbox.
                    aTextBoxWithSelection.SelectionLength = 0;
                    aTextBoxWithSelection.SelectionStart = 1;
                }
            }
        }

        void popupDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                var dataGrid = sender as DataGrid;
                if (dataGrid != null)
                {
                    // Copies the grid's selection into the combo, so choosing a row selects the
                    // matching item. The grid takes the combo's SelectedValuePath.
                    SelectedItem = dataGrid.SelectedItem;
                    dataGrid.SelectedValuePath = SelectedValuePath;
                    SelectedValue = dataGrid.SelectedValue;                    
                    SelectedIndex = dataGrid.SelectedIndex;
                }
            }
        }

        void popupDataGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is DataGrid)
            {
                
                var src = e.OriginalSource as DependencyObject;
                // Walks up from the clicked element to the nearest cell or column header. Only a
                // click on a cell closes the drop-down, so clicking a header keeps it open.
                while ((src != null) &&
                       !(src is DataGridCell) &&
                       !(src is DataGridColumnHeader))
                {
                    src = VisualTreeHelper.GetParent(src);
                }

                if (src == null)
                {
                    return;
                }

                if (src is DataGridCell)
                {
                    IsDropDownOpen = false;
                }
            }
        }
        /// <summary>
        /// Called when the <see cref="E:System.Windows.Controls.ComboBox.SelectionChanged"/> event occurs.
        /// </summary>
        /// <param name="e">The data for the event.</param>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            try
            {
                // The finally block resets the flag even if the base handler throws, so later
                // typing still filters.
                _ignoreTextChanged = true;

                base.OnSelectionChanged(e);
            }
            finally
            {                
                _ignoreTextChanged = false;
            }

            _currentText = Text;

            // The grid exists only after the template is applied.
            if (popupDataGrid == null) return;

            if (!DesignerProperties.GetIsInDesignMode(this) &&
                IsDropDownOpen)
            {
                PopDataGrid();
            }
        }

        protected override void OnDropDownOpened(EventArgs e)
        {
            // The grid selection is synced before the drop-down opens, so the current item is
            // highlighted and scrolled into view.
            popupDataGrid.SelectedItem = SelectedItem;
            base.OnDropDownOpened(e);
            if (popupDataGrid.SelectedItem != null)
            {
                popupDataGrid.ScrollIntoView(popupDataGrid.SelectedItem);
            }
        }

        private void PopDataGrid()
        {
            popupDataGrid.SelectedItem = SelectedItem;
            if (popupDataGrid.SelectedItem != null)
            {
                popupDataGrid.ScrollIntoView(popupDataGrid.SelectedItem);
            }
        }
        #endregion
        /// <summary>
        /// Filter the items to show what the user expected.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        /// <seealso cref="RefreshFilter"/>
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Text written by a selection change is recorded but does not refilter.
            if (_ignoreTextChanged)
            {
                _currentText = Text;
                return;
            }

            _currentText = Text;
            if (!IsTextSearchEnabled)
            {
                RefreshFilter();
            }
        }

        /// <summary>
        /// Refreshes the view.
        /// </summary>
        private void RefreshFilter()
        {
            if (this.ItemsSource != null)
            {
                // Refresh the view that is related to the data of this ComboBoxBase.
                CollectionViewSource.GetDefaultView(this.ItemsSource).Refresh();
                // A refresh also opens the drop-down, so typed text immediately shows its matches.
                IsDropDownOpen = true;
            }
        }

        /// <summary>
        /// When overridden in a derived class,
        /// is invoked whenever the effective value of the <see cref="P:System.Windows.Controls.ItemsControl.ItemsSource"/> property changes.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue != null)
            {
                var collectionView = CollectionViewSource.GetDefaultView(oldValue);
                collectionView.Filter -= FilterAll;
                // If the new source is null, this stays true and the filter passes every item.
                _isRefresh = true;
            }

            if (newValue != null)
            {
                var collectionView = CollectionViewSource.GetDefaultView(newValue);
                collectionView.Filter += FilterAll;
                _isRefresh = false ;
            }
            // The popup width is recomputed for the new items before the base handles the change.
            CreateDataGridPopUpLength();
            base.OnItemsSourceChanged(oldValue, newValue);
        }



        /// <summary>
        /// Hooked to the shared default view in place of FilterPredicate; see ComboBoxBase.AllFilters.
        /// </summary>
        private bool FilterAll(object value) => ComboBoxBase.AllFilters(CollectionViewSource.GetDefaultView(ItemsSource), value);

        /// <summary>
        /// Check the filter text is available in the object property
        /// </summary>
        /// <param name="value">The object to test the predicate for</param>        
        internal bool FilterPredicate(object value)
        {
            if (_isRefresh)
                return true;
            if (value == null)
                return false;
            // An empty text shows every item.
            if (string.IsNullOrEmpty(_currentText))
                return true;
            
            bool IsExists = false;
            // FilterPropertyNames takes precedence over the grid columns. Each '|'-separated name
            // is a direct string property; dotted paths are not followed here. The first match
            // stops the checks.
            if (FilterPropertyNames != null)
            {
                try
                {
                    FilterPropertyNames.Split('|').ForEach(str =>
                    {
                        if (IsExists)
                            return;
                        var val = (string)value.GetType().GetProperty(str).GetValue(value);
                        // Using InvariantCulture since this is a user-invisible internal comparison.
                        IsExists = val != null && CultureInfo.InvariantCulture.CompareInfo.IndexOf(val, _currentText, IsCaseSensitive ? CompareOptions.None : CompareOptions.IgnoreCase) >= 0;
                    });
                }
                catch (System.Exception ex)
                {
                    throw new ArgumentNullException(FilterPropertyNames, "Property name not exists: " + ex.Message);
                }
                return IsExists;
            }
            else
            {
                // Without FilterPropertyNames, an item matches when any popup column's value
                // contains the text, ignoring case unless IsCaseSensitive; without columns none does.
                _dataGridColumnNames?.ForEach(str =>
                {
                    if (IsExists)
                        return;
                    var val = (string)value.GetType().GetProperty(str).GetValue(value);
                    // Using InvariantCulture since this is a user-invisible internal comparison.
                    IsExists = val != null && CultureInfo.InvariantCulture.CompareInfo.IndexOf(val, _currentText, IsCaseSensitive ? CompareOptions.None : CompareOptions.IgnoreCase) >= 0;
                });
            }
            
            return IsExists;   
        }

        /// <summary>
        /// Sorts the items of the combobox by DisplayMemberPath
        /// </summary>
        public void SortItems()
        {
            if (String.IsNullOrEmpty(this.DisplayMemberPath))
                return;

            // Return the current collection view ItemsSource
            ICollectionView collectionView = CollectionViewSource.GetDefaultView(this.ItemsSource);

            _isRefresh = true;

            // Any existing sort is replaced, so only DisplayMemberPath ascending applies.
            if (collectionView != null && collectionView.SortDescriptions.Count > 0)
            {
                collectionView.SortDescriptions.Clear();
                collectionView.SortDescriptions.Add(new SortDescription(this.DisplayMemberPath, Direction));
            }
            else if (collectionView != null)
            {
                collectionView.SortDescriptions.Add(new SortDescription(this.DisplayMemberPath, Direction));
            }
            _isRefresh = false;
        }
    }
}
