using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace veldania.med.vbecs.Control.Controls.CustComboBox
{
    /// <summary>
    /// The CustDataGridComboBoxColumn class
    /// </summary>
    [DefaultProperty("Columns")]
    [ContentProperty("Columns")]
    public class CustDataGridComboBoxColumn : DataGridComboBoxColumn
    {
        private ObservableCollection<DataGridTextColumn> columns;
        #region Fields
        /// <summary>
        /// One CustComboBox instance serves as the editing element for every cell in this column.
        /// </summary>
        private CustComboBox comboBox;
        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        public CustDataGridComboBoxColumn()
        {
            comboBox = new CustComboBox();
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Forwards the column's ItemsSource, SelectedValuePath and DisplayMemberPath to the shared
        /// combo, so it lists the same items as the column.
        /// </summary>
        override protected void OnPropertyChanged(DependencyPropertyChangedEventArgs e) {
            if (e.Property == ItemsSourceProperty) {
                comboBox.ItemsSource = this.ItemsSource;
            } else if (e.Property == SelectedValuePathProperty) {
                comboBox.SelectedValuePath = SelectedValuePath;
            } else if (e.Property == DisplayMemberPathProperty) {
                comboBox.DisplayMemberPath = DisplayMemberPath;
            }
            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// The Columns of this <see cref="CustDataGridComboBoxColumn"/>.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ObservableCollection<DataGridTextColumn> Columns
        {
            get
            {
                if (columns == null)
                {
                    columns = new ObservableCollection<DataGridTextColumn>();
                }

                return columns;
            }
        }
        /// <summary>
        /// Generates the editing element.
        /// </summary>
        /// <param name="cell">The cell.</param>
        /// <param name="dataItem">The data item.</param>
        protected override System.Windows.FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            // Columns are copied into the combo only the first time an editor is generated.
            // Columns added later are not forwarded.
            if (comboBox.Columns.Count == 0 && columns != null)
            {
                for (int i = 0; i < columns.Count; i++)
                {
                    comboBox.Columns.Add(columns[i]);
                }
            }
            return comboBox;
        }

        /// <summary>
        /// Prepares the cell for edit.
        /// </summary>
        /// <param name="editingElement">The editing element.</param>
        /// <param name="editingEventArgs">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        protected override object PrepareCellForEdit(
            FrameworkElement editingElement,
            RoutedEventArgs editingEventArgs)
        {
            if (editingEventArgs == null || editingEventArgs.Source is DataGridCell)
            {                
                // Rows must be DataRowView. When editing starts from a cell or from code (BeginEdit
                // without arguments), the value in the row
                // column named by SelectedValuePath preselects the matching item.
                object rowValue = ((System.Data.DataRowView)(editingElement.DataContext)).Row[this.SelectedValuePath];
                this.comboBox.SelectedValue = rowValue;
            }

            // The DataGrid hands this value back when the edit is cancelled.
            return (this.comboBox.SelectedItem);
        }

        /// <summary>  
        /// Commits the changes which were made on the editable cell.  
        /// </summary>  
        /// <param name="editingElement">The editing element.</param>  
        /// <returns>Returns true if the changes are committed else false.</returns>  
        protected override bool CommitCellEdit(FrameworkElement editingElement)
        {
            ((System.Data.DataRowView)(editingElement.DataContext)).Row[this.SelectedValuePath] = this.comboBox.SelectedValue;
            // Writes the chosen SelectedValue into the row column named by SelectedValuePath. The
            // commit always reports success.
            return true;
        }
        #endregion
    } 
}
