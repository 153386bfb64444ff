/*
 * Registers this module's two views for navigation by name and adds a navigation bar button that
 * opens the interface list. Prism calls Initialize after the container has supplied the logger and
 * the container through the constructor.
 */
using System;
using System.Collections.Generic;
using Unity;
using Prism.Logging;
using Prism.Modularity;
namespace VBECS.Module.ConfigureInterfaces
{
    [Module(ModuleName = "VBECS.Module.ConfigureInterfaces")]
    public class ConfigureInterfacesModule : IModule
    {
        private readonly IUnityContainer _container;
        private readonly ILoggerFacade _logger;
        public  ConfigureInterfacesModule(IUnityContainer container, ILoggerFacade logger)
        {
            _logger = logger;
            _container = container;
        }
        public void Initialize()
        {
            _logger.Log(string.Format("Initialize: Configure {0} Module", "VBECS.Module.ConfigureInterfaces"), Category.Debug, Priority.Low);
            // These names must match the URIs used elsewhere: the button below targets
            // "InterfacesListView" and the list view model navigates to "InterfaceView".
            _container.RegisterType<object, Views.InterfacesListView>("InterfacesListView");
            _container.RegisterType<object, Views.InterfaceView>("InterfaceView");

            var navigationBarPresenter = _container.Resolve<Contract.Interfaces.INavigationBarPresenter>();
            navigationBarPresenter.AddButton("Edit System Interfaces", "Edit interfaces for Servers and Services", "EditInterfaceButtonImage", new List<Uri> { new Uri("InterfacesListView", UriKind.RelativeOrAbsolute) },false, false, true, 0);
        }
    }
}
