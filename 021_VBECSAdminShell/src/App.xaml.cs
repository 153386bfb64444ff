using System.Threading.Tasks;
using System.Windows;
using Prism.Regions;
using Unity;
using VBECS.AdminShell.Presenters;
using VBECS.ClientDomain;
using VBECS.Contract.Interfaces;
using VBECS.Module.ConfigureDivisions;
using VBECS.Module.ConfigureInterfaces;
using VBECS.Module.ConfigureUsers;
using VBECS.Module.VistALinkConnect;
using VBECS.Module.VistALinkConnect.Service;

namespace VBECS.AdminShell
{
    /// <summary>
    /// The administration client's start: composes the container, shows the window, signs on to VistA, loads the modules.
    /// </summary>
    public partial class App : Application
    {
        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var container = Composition.Compose(ShellSettings.Load("VBECS.AdminShell.settings.json"));
            // The toast host posts to the thread that creates it.
            var toasts = (ToastMessagePresenter)container.Resolve<IToastMessagePresenter>();
            // Shown before signing on, so that a refused sign-on's toast is seen beside the sign-on dialogs.
            MainWindow = new MainWindow((NavigationBarPresenter)container.Resolve<INavigationBarPresenter>(), toasts,
                (RegionManager)container.Resolve<IRegionManager>(), container.Resolve<WindowClosingCompositeCommand>());
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            MainWindow.Show();

            container.Resolve<VistALinkConnectModule>().Initialize();
            var signedOn = await Task.Run(() => container.Resolve<VistALinkAuthenticationService>().SignOn());
            if (!signedOn)
            {
                Shutdown();
                return;
            }

            container.Resolve<ConfigureInterfacesModule>().Initialize();
            container.Resolve<ConfigureUsersModule>().Initialize();
            container.Resolve<ConfigureDivisionsModule>().Initialize();
        }
    }
}
