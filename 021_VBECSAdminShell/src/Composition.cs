/*
 * Builds and returns the client's Unity container. It installs the container as the global service
 * locator, points the stored-procedure layer at the configured database, registers shared client
 * services and presenters, and wires the server-side services in process. Each service is wrapped
 * in an adapter that is given one report delegate, which turns a response into a toast message
 * through the event aggregator.
 */
using System;
using System.Linq;
using CommonServiceLocator;
using Prism.Events;
using Prism.Logging;
using Prism.Regions;
using renrelio.vbecs.Common;
using Unity;
using VBECS.AdminShell.Presenters;
using VBECS.ClientDomain;
using VBECS.Common2.ClientContext;
using VBECS.Common2.Message;
using VBECS.Common2.ServiceContract;
using VBECS.Contract.Events;
using VBECS.Contract.Interfaces;
using VBECS.Contract.Models.ToastMessage;
using VBECS.Domain.AppServices;
using VBECS.Domain.Handlings;
using VBECS.LegacyRepository;
using VBECS.Module.ConfigureDivisions.Presenters;
using VBECS.Module.Connect.Presenters;
using VBECS.VistALinkRepository.Session;

namespace VBECS.AdminShell
{
    /// <summary>
    /// Creates the client's container: the presenters, and the server side in process behind a service adapter per service.
    /// Touches no WPF type.
    /// </summary>
    public static class Composition
    {
        public static IUnityContainer Compose(ShellSettings settings)
        {
            var container = new UnityContainer();
            // This is global static state: a later call to Compose replaces the locator, and the
            // stored-procedure settings that follow are likewise process-wide.
            ServiceLocator.SetLocatorProvider(() => new UnityServiceLocator(container));
            StoredProcedure.ProviderName = settings.DbProvider;
            StoredProcedure.ConnectionString = settings.DbConnectionString;

            var eventAggregator = new EventAggregator();
            container.RegisterInstance<IEventAggregator>(eventAggregator);
            container.RegisterInstance<ILoggerFacade>(new TraceLogger());
            // Views are looked up by name among this container's registrations.
            container.RegisterInstance<IRegionManager>(new RegionManager(name => container.Resolve<object>(name)));
            container.RegisterSingleton<IAppSettingsPresenter, AppSettingsPresenter>();
            container.RegisterSingleton<INavigationBarPresenter, NavigationBarPresenter>();
            container.RegisterSingleton<IToastMessagePresenter, ToastMessagePresenter>();
            container.RegisterSingleton<IDivisionsPresenter, DivisionsPresenter>();
            container.RegisterSingleton<WindowClosingCompositeCommand>();
            container.RegisterInstance<IUserContext>(new UserContext(settings));

            var requestContext = new RequestContext();
            var interfaceRepository = new InterfaceRepository();
            var userRepository = new VbecsUserRepository();
            // The handlers share the repositories and request context that the services below use.
            var domainEvents = new DomainEvents(new ServiceHandlers(interfaceRepository, requestContext), new UserHandlers(userRepository, requestContext));
            // One session is shared by the VistALink service and the VistA authentication service.
            var session = new VistALinkSession(new VistA.VistAServer(settings.VistADataFile));
            // A response with an exception becomes an error toast carrying its message and
            // exception. Otherwise it becomes a warning toast whose text is the warnings' messages
            // joined by newlines, so warnings A and B read as A, a newline, then B.
            Action<DtoResponse> report = r => eventAggregator.GetEvent<AddToastMessageEvent>().Publish(new AddToastMessageEventPayload(r.HasException
                ? new ErrorToastMessage(Guid.NewGuid(), "Error", r.Message, null, false, r.Exception)
                : (IToastMessage)new WarningToastMessage(Guid.NewGuid(), "Warning", string.Join(Environment.NewLine, r.Warnings.Select(w => w.Message)))));

            register<IInterfacesService>(container, new InterfacesService(interfaceRepository, domainEvents), report);
            register<IUsersService>(container, new UsersService(userRepository, domainEvents), report);
            register<IDivisionsService>(container, new DivisionsService(new DivisionRepository()), report);
            register<IVistALinkService>(container, new VistALinkService(session), report);
            register<IVistAAuthenticationService>(container, new VistAAuthenticationService(session), report);
            return container;
        }

        private static void register<TService>(IUnityContainer container, TService service, Action<DtoResponse> report)
        {
            // Registered as IServiceAdapter<TService>, so consumers resolve the adapter rather
            // than the service itself.
            container.RegisterInstance<IServiceAdapter<TService>>(new ServiceAdapter<TService>(service, report));
        }
    }
}
