/*
 * Builds the division configuration control from its XAML and makes the view model passed to the
 * constructor its data context.
 */
using System.Windows.Controls;
using VBECS.Module.ConfigureDivisions.ViewModels;

namespace VBECS.Module.ConfigureDivisions.Views
{
    public partial class ConfigureDivisionView : UserControl
    {
        public ConfigureDivisionView(ConfigureDivisionViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
