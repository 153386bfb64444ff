/*
 * Code-behind for the detail view: it builds the XAML and makes the injected InterfaceViewModel
 * its binding source.
 */
using System.Windows.Controls;
using VBECS.Module.ConfigureInterfaces.ViewModels;

namespace VBECS.Module.ConfigureInterfaces.Views
{
    public partial class InterfaceView : UserControl
    {
        public InterfaceView(InterfaceViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
