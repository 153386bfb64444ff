using System.Windows.Controls;
using VBECS.Module.ConfigureUsers.ViewModels;

namespace VBECS.Module.ConfigureUsers.Views
{
    public partial class ConfigureUsersView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigureUsersView"/> class.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        public ConfigureUsersView(ConfigureUsersViewModel viewModel)
        {
            // Builds the list box declared in the XAML; it must run before any code uses
            // UsersListBox.
            InitializeComponent();

            // The list box inherits this data context, so its bindings resolve against the view
            // model.
            DataContext = viewModel;
        }
    }

}
