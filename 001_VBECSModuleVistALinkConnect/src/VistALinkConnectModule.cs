/*
 * Prism module for the VistA sign-on service. When Prism initializes it, it logs a debug line and
 * registers VistALinkAuthenticationService in the Unity container.
 */
using Prism.Logging;
using Prism.Modularity;
using Unity;
using Unity.Lifetime;
using VBECS.Module.VistALinkConnect.Service;

namespace VBECS.Module.VistALinkConnect
{
    /// <summary>
    /// Registers the VistA sign-on service; its dialogs' views are found by DialogService by name
    /// (ViewModels.XViewModel → Views.XView).
    /// </summary>
    [Module(ModuleName = "VBECS.Module.VistALinkConnect")]
    public class VistALinkConnectModule : IModule
    {
        private readonly IUnityContainer _container;
        private readonly ILoggerFacade _logger;

        public VistALinkConnectModule(IUnityContainer container, ILoggerFacade logger)
        {
            _container = container;
            _logger = logger;
        }

        public void Initialize()
        {
            _logger.Log(string.Format("Initialize: Configure {0} Module", "VBECS.Module.VistALinkConnect"), Category.Debug, Priority.Low);
            // With ContainerControlledLifetimeManager the container keeps one instance, so every
            // resolve of the service returns the same object.
            _container.RegisterType<VistALinkAuthenticationService>(new ContainerControlledLifetimeManager());
        }
    }
}
