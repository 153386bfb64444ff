/*
 * Code-behind of the Change Verify Code dialog view. A change in any password box copies all three
 * boxes into the view model, and OK closes the hosting window with a true dialog result.
 */
using System.Windows;
using System.Windows.Controls;
using VBECS.Module.VistALinkConnect.ViewModels;

namespace VBECS.Module.VistALinkConnect.Views
{
    public partial class ChangeAccessVerifyView : UserControl
    {
        public ChangeAccessVerifyView()
        {
            InitializeComponent();
        }

        // A PasswordBox's Password cannot be bound.
        private void on_password_changed(object sender, RoutedEventArgs e)
        {
            // Copying all three each time keeps the view model in step whichever box raised the
            // event.
            var vm = (ChangeAccessVerifyViewModel)DataContext;
            vm.CurrentVerify = CurrentVerifyBox.Password;
            vm.NewVerify = NewVerifyBox.Password;
            vm.ConfirmNewVerify = ConfirmNewVerifyBox.Password;
        }

        private void on_ok(object sender, RoutedEventArgs e) => Window.GetWindow(this).DialogResult = true;
    }
}
