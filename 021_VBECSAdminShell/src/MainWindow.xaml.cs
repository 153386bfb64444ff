/*
 * The shell window binds to itself so its XAML can reach the navigation and toast presenters. It
 * shows each view made active in the configuration region, stays open while the closing command
 * cannot execute, and lets F5 refresh the page shown.
 */
using System.Windows;
using System.Windows.Input;
using Prism.Regions;
using VBECS.AdminShell.Presenters;
using VBECS.ClientDomain;
using VBECS.Contract.Interfaces;
using VBECS.Contract.Models.ToastMessage;

namespace VBECS.AdminShell
{
    public partial class MainWindow : Window
    {
        public MainWindow(NavigationBarPresenter navigation, ToastMessagePresenter toasts, RegionManager regionManager, WindowClosingCompositeCommand closingCommand)
        {
            InitializeComponent();
            Navigation = navigation;
            Toasts = toasts;
            DataContext = this;
            regionManager.ActiveViewChanged += (region, view) =>
            {
                // Views made active in any other region are ignored.
                if (region == NavigationBarPresenter.ConfigurationSectionRegion)
                    Dispatcher.Invoke(() => ConfigurationSectionRegion.Content = view);
            };
            // The command is asked, with a null parameter, on each attempt to close.
            Closing += (s, e) => e.Cancel = !closingCommand.CanExecute(null);
            // F5 reloads the page shown, when the page allows it.
            KeyDown += (s, e) =>
            {
                // Nothing happens when the content is not a FrameworkElement or its DataContext
                // does not implement IRefresh.
                if (e.Key == Key.F5 && (ConfigurationSectionRegion.Content as FrameworkElement)?.DataContext is IRefresh page && page.CanRefresh())
                    page.Refresh();
            };
        }

        public NavigationBarPresenter Navigation { get; }

        public ToastMessagePresenter Toasts { get; }

        /// <summary>
        /// The close button's DataContext is the toast itself, so removing it from the bound
        /// collection takes it off screen.
        /// </summary>
        private void close_toast(object sender, RoutedEventArgs e) => Toasts.Toasts.Remove((IToastMessage)((FrameworkElement)sender).DataContext);
    }
}
