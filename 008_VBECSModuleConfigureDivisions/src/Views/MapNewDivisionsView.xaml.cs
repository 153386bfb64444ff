/*
 * A dialog window that copies its view model's DialogResult into its own; in WPF, setting
 * DialogResult closes a window shown modally.
 */
using System.ComponentModel;
using System.Windows;
using VBECS.Module.ConfigureDivisions.ViewModels;

namespace VBECS.Module.ConfigureDivisions.Views
{
    /// <summary>
    /// Shown by DialogService with a MapNewDivisionsViewModel; closes when the view model sets
    /// DialogResult.
    /// </summary>
    public partial class MapNewDivisionsView : Window
    {
        public MapNewDivisionsView()
        {
            InitializeComponent();
            // Whichever view model becomes the data context gets hooked up; a data context of any
            // other type is ignored.
            DataContextChanged += (s, e) =>
            {
                if (e.NewValue is MapNewDivisionsViewModel vm)
                    vm.PropertyChanged += on_view_model_property_changed;
            };
        }

        private void on_view_model_property_changed(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MapNewDivisionsViewModel.DialogResult))
                DialogResult = ((MapNewDivisionsViewModel)sender).DialogResult;
        }
    }
}
