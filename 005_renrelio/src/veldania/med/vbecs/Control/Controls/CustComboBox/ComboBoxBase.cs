using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.ObjectBuilder2;

namespace veldania.med.vbecs.Control.Controls.CustComboBox
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;

    /// <summary>
    /// Provides a combobox input control the support type-ahead autofiltering.
    /// </summary>
    public class ComboBoxBase : ComboBox
    {
        #region Fields

        /// <summary>
        /// Holds one or more item property names separated by '|'. A name may be a dotted path such
        /// as "Patient.Name" to reach a nested property. When this is null, filtering falls back to
        /// DisplayMemberPath.
        /// </summary>
        public static DependencyProperty FilterPropertyNamesField =
            DependencyProperty.Register(
                "FilterPropertyNames",
                typeof(string),
                typeof(ComboBoxBase));

        private const ListSortDirection Direction = ListSortDirection.Ascending;

        private string _currentFilter = string.Empty;

        private bool _isRefresh;

        private string _tempKeyDownValue;

        private string _currentlySelected;

        private object _currentlySelectedItem;

        #endregion

        #region Constructors

        public ComboBoxBase()
        {
            // For infinite loop.
            this.IsTextSearchEnabled = false;

            // Keeps the drop-down open while the user edits the text, so the filtered list stays
            // visible as they type.
            StaysOpenOnEdit = true;
        }



        #endregion

        #region Properties

        /// <summary>
        /// Gets the Text editing box of this ComboBox.
        /// </summary>
        protected TextBox EditableTextBox
        {
            get { return GetTemplateChild("PART_EditableTextBox") as TextBox; }
        }

        public string FilterPropertyNames
        {
            get { return (string)GetValue(FilterPropertyNamesField); }
            set
            {
                SetValue(FilterPropertyNamesField, value);
            }
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Handles the <see cref="ComboBox.ItemsSourceProperty"/> change to
        /// track the change on current data source.
        /// </summary>
        /// <param name="oldValue">The old data source.</param>
        /// <param name="newValue">The new data source.</param>
        /// <seealso cref="ComboBox.ItemsSourceProperty"/>
        /// <seealso cref="FilterPredicate"/>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // The default view is shared by every control bound to the same collection, so each
            // hooks FilterAll, which asks every control's filter.
            if (newValue != null)
            {
                var collectionView = CollectionViewSource.GetDefaultView(newValue);
                collectionView.Filter += FilterAll;
            }

            if (oldValue != null)
            {
                var collectionView = CollectionViewSource.GetDefaultView(oldValue);
                collectionView.Filter -= FilterAll;
            }

            base.OnItemsSourceChanged(oldValue, newValue);
        }

        /// <summary>
        /// Reset selectedItem when escape key pressed.
        /// </summary>
        /// <param name="e">an instance of <see cref="KeyEventArgs"/></param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Escape drops the selection and puts back the text the user last typed as a filter.
            if (e.Key == Key.Escape)
            {
                SelectedIndex = -1;
                Text = _currentFilter;
            }

            // Records the text before the key is handled, so OnKeyUp can tell whether the key
            // actually changed it.
            _tempKeyDownValue = EditableTextBox.Text;

            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Perform the search based on keyup entered value.
        /// </summary>
        /// <param name="e">The instance containing the event data.</param>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                IsDropDownOpen = true;
            }
            else if (e.Key != Key.Tab && e.Key != Key.Return)
            {
                // Keys that leave the text unchanged, such as Shift or Home, do not refilter.
                if (EditableTextBox.Text.Equals(_tempKeyDownValue))
                {
                    return;
                }

                _tempKeyDownValue = null;

                // If the user has typed back to the text of the last selection, that item is
                // restored instead of filtering again.
                if (EditableTextBox.Text.Equals(_currentlySelected))
                {
                    SelectedItem = _currentlySelectedItem;
                    return;
                }

                // The typed text and caret position are saved here and written back after the
                // refresh, because clearing the selection and refreshing the view can change the
                // edit box contents.
                _currentFilter = Text;
                var caretIndex = EditableTextBox.SelectionStart;
                SelectedIndex = -1;
                SelectedItem = null; // keep this line must needed 
                IsDropDownOpen = true;
                RefreshFilter();
                EditableTextBox.Text = _currentFilter;
                EditableTextBox.SelectionStart = caretIndex;
            }

            base.OnKeyUp(e);
        }

        /// <summary>
        /// Track the selection change on this <see cref="ComboBoxBase"/>
        /// to reset the text. Only when the control validates with
        /// something in the list.
        /// </summary>
        /// <param name="e">The instance containing the event data.</param>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            // Only a selection that shows text is remembered. This pair lets OnKeyUp restore the
            // item when its text is typed again.
            if (!string.IsNullOrEmpty(Text) && e.AddedItems.Count > 0)
            {
                _currentlySelected = Text;
                _currentlySelectedItem = e.AddedItems[0];
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Refreshes the view.
        /// </summary>
        private void RefreshFilter()
        {
            if (ItemsSource != null)
            {
                // Refresh the view that is related to the data of this ComboBoxBase.
                CollectionViewSource.GetDefaultView(ItemsSource).Refresh();
            }
        }

        #endregion

        #region Event Handling Methods

        #endregion

        #region convert current string value to property
        /// <summary>
        /// Check the filter text is available in the object property
        /// </summary>
        /// <param name="value">The object to test the predicate for</param>        
        /// <seealso cref="OnItemsSourceChanged"/>
        private bool FilterPredicate(object value)
        {
            // Set while SortItems changes the sort. Adding a sort refreshes the view, and this
            // flag lets every item through during that refresh.
            if (_isRefresh)
                return true;
            if (value == null)
                return false;
            // An empty filter shows every item.
            if (_currentFilter.Length == 0)
                return true;

            // DisplayMemberPath is looked up as a single property on the item's runtime type, and
            // its value must be a string; an empty one filters on the item's own text. A null
            // value counts as no match.
            if (FilterPropertyNames == null && DisplayMemberPath != null)
            {
                var pro = DisplayMemberPath.Length == 0 ? value.ToString() : (string)value.GetType().GetProperty(DisplayMemberPath).GetValue(value);
                // Using InvariantCulture since this is a user-invisible internal comparison.
                return pro != null && CultureInfo.InvariantCulture.CompareInfo.IndexOf(pro, _currentFilter, CompareOptions.IgnoreCase) >= 0;
            }

            try
            {
                bool IsExists = false; 
                // The names are tried in order, and the first name whose value contains the filter
                // decides. With "Name|Code", Code is read only when Name does not match.
                FilterPropertyNames?.Split('|').ForEach(str =>
                {
                    if (IsExists)
                        return;
                    IsExists = GetStringValue(str, value);
                });
                return IsExists;
            }
            catch (System.Exception ex)
            {
                // Any failure while reading properties surfaces as an ArgumentNullException whose
                // parameter name is the whole property list.
                throw new ArgumentNullException(FilterPropertyNames, "Property name not exists: " + ex.Message);
            }
        }

        /// <summary>
        /// The shared default view keeps only the last answer of its multicast Filter, so an item
        /// passes only when the filter of every control hooked to the view lets it through.
        /// </summary>
        internal static bool AllFilters(ICollectionView view, object value)
        {
            return view.Filter.GetInvocationList().All(p => p.Target is ComboBoxBase box ? box.FilterPredicate(value)
                : p.Target is CustComboBox cust ? cust.FilterPredicate(value) : ((Predicate<object>)p)(value));
        }

        private bool FilterAll(object value) => AllFilters(CollectionViewSource.GetDefaultView(ItemsSource), value);

        /// <summary>
        /// Get value from a class or string property by recursion
        /// </summary>
        /// <param name="str">Class.Property to get string value</param>
        /// <param name="value">Object reference</param>
        /// <returns>true if value contains searching string else false</returns>
        /// <see cref="FilterPredicate"/>
        private bool GetStringValue(string str, object value)
        {
            // A name without a dot is read directly. A missing property or a null value counts as
            // no match. A null path skips this branch and returns false below.
            if (str?.IndexOf('.') < 0)
            {
                var result = (string)value.GetType().GetProperty(str)?.GetValue(value);
                if (result == null)
                    return false;
                return CultureInfo.InvariantCulture.CompareInfo.IndexOf(result, _currentFilter, CompareOptions.IgnoreCase) >= 0;
            }

            // For "Patient.Name" this reads Patient and then recurses with "Name". A path that
            // starts with a dot, a missing property or a null Patient gives no match.
            var prop = str?.Substring(0, str.IndexOf('.'));
            if (string.IsNullOrEmpty(prop))
            {
                return false;
            }

            var currentValue = value.GetType().GetProperty(prop)?.GetValue(value);
            if (currentValue == null)
                return false;
            str = str.Substring(str.IndexOf('.') + 1);
            return GetStringValue(str, currentValue);
        }

        #endregion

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

            // Any existing sort is replaced, so the only order is DisplayMemberPath ascending.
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

        protected override void OnDropDownClosed(EventArgs e) {
            base.OnDropDownClosed(e);
            // Clearing the filter before refreshing means the next opening starts with the full
            // list.
            _currentFilter = string.Empty;
            // Refresh after the filter has been cleared to display the 
            // full list again.
            this.RefreshFilter();
        }



        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Sorting is applied once the template exists. SortItems does nothing while
            // DisplayMemberPath is empty.
            SortItems();
        }


    }
}
