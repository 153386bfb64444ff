/*
 * Code-behind for the list view: the injected InterfacesListViewModel, whose constructor already
 * starts loading, becomes its DataContext.
 */
using System.Windows.Controls;
using VBECS.Module.ConfigureInterfaces.ViewModels;
namespace VBECS.Module.ConfigureInterfaces.Views
{
    public partial class InterfacesListView : UserControl
    {
        public InterfacesListView(InterfacesListViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
