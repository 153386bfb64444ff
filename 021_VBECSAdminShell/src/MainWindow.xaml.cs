using System.Windows;
using Prism.Regions;
using VBECS.AdminShell.Presenters;
using VBECS.ClientDomain;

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
                if (region == NavigationBarPresenter.ConfigurationSectionRegion)
                    Dispatcher.Invoke(() => ConfigurationSectionRegion.Content = view);
            };
            Closing += (s, e) => e.Cancel = !closingCommand.CanExecute(null);
        }

        public NavigationBarPresenter Navigation { get; }

        public ToastMessagePresenter Toasts { get; }
    }
}
