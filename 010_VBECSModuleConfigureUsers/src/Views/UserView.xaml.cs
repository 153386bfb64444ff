/*
 * Builds the user page control from its XAML and makes the view model passed to the constructor
 * its data context.
 */
using System.Windows.Controls;
using VBECS.Module.ConfigureUsers.ViewModels;

namespace VBECS.Module.ConfigureUsers.Views
{
    public partial class UserView : UserControl
    {
        public UserView(UserViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
