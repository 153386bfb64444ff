/*
 * Code-behind of the Access/Verify dialog view. Each change in the verify PasswordBox is copied
 * into the view model, and OK closes the hosting window with a true dialog result.
 */
using System.Windows;
using System.Windows.Controls;
using VBECS.Module.VistALinkConnect.ViewModels;

namespace VBECS.Module.VistALinkConnect.Views
{
    public partial class AccessVerifyView : UserControl
    {
        public AccessVerifyView()
        {
            InitializeComponent();
        }

        // A PasswordBox's Password cannot be bound.
        private void on_verify_changed(object sender, RoutedEventArgs e) => ((AccessVerifyViewModel)DataContext).Verify = VerifyBox.Password;

        private void on_ok(object sender, RoutedEventArgs e) => Window.GetWindow(this).DialogResult = true;
    }
}
