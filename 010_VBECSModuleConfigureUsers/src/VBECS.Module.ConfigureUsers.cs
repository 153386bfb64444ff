/*
 * A Prism module that, when initialized, registers one shared users presenter and the two users
 * pages with the container, then adds one navigation bar button for both pages.
 */
using System;
using System.Collections.Generic;
using Unity;
using Prism.Logging;
using Prism.Modularity;
namespace VBECS.Module.ConfigureUsers
{
    [Module(ModuleName = "VBECS.Module.ConfigureUsers")]
    public class ConfigureUsersModule : IModule
    {
        private readonly IUnityContainer _container;
        private readonly ILoggerFacade _logger;
        public ConfigureUsersModule(IUnityContainer container, ILoggerFacade logger)
        {
            _logger = logger;
            _container = container;
        }
        public void Initialize()
        {
            _logger.Log(string.Format("Initialize: Configure {0} Module", "VBECS.Module.ConfigureUsers"), Category.Debug, Priority.Low);
            // The list page and the user's page share one user list.
            _container.RegisterSingleton<Presenters.UsersPresenter>();
            // The views are registered as object under a name, so that region navigation can
            // resolve each page from the URI string of the same name.
            _container.RegisterType<object, Views.ConfigureUsersView>("ConfigureUsersView");
            _container.RegisterType<object, Views.UserView>("UserView");

            var navigationBarPresenter = _container.Resolve<Contract.Interfaces.INavigationBarPresenter>();
            // The two URIs match the names registered above, so the one button is tied to both the
            // list page and the user's page.
            navigationBarPresenter.AddButton("Edit Users", "Define VistA users in VBECS and edit their access", "EditUsersButtonImage", new List<Uri> { new Uri("ConfigureUsersView", UriKind.RelativeOrAbsolute), new Uri("UserView", UriKind.RelativeOrAbsolute) }, false, false, true, 1);
        }
    }
}
