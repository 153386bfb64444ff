/*
 * Overrides two steps of VistALinkAuthenticationService. The PIV token lookup returns null for
 * every endpoint. The access/verify step resolves an AccessVerifyViewModel from the container,
 * gives it the server info, sets PivMode to true and shows it as a modal dialog on the UI thread.
 * The view model is returned only when the dialog reports success; otherwise the step yields null.
 */
using Unity;
using Prism.Events;
using Prism.Logging;
using VBECS.Common2.ClientContext;
using VBECS.Common2.Dto.VistALink;
using VBECS.Common2.ServiceContract;
using VBECS.Module.VistALinkConnect.ViewModels;
using VBECS.Shared.Contracts;

namespace VBECS.Module.VistALinkConnect.Service
{
    /// <summary>
    ///     This mock is used to switch out the default access verify with piv in this class
    /// </summary>
    /// <seealso cref="VBECS.Module.VistALinkConnect.Service.VistALinkAuthenticationService" />
    internal class VistALinkAuthenticationServiceMock : VistALinkAuthenticationService
    {
        private readonly IUnityContainer _container;

        public VistALinkAuthenticationServiceMock(IServiceAdapter<IVistAAuthenticationService> authService,
            IUserContext userContext, IUnityContainer container, ILoggerFacade logger, IEventAggregator eventAggregator,
            IServiceAdapter<IInterfacesService> interfaceService) : base(authService, userContext, container, logger,
            eventAggregator, interfaceService)
        {
            _container = container;
        }

        protected override string get_token_piv(IVbecsEndPoint endPoint)
        {
            return null;
        }

        protected override AccessVerifyViewModel get_access_verify(VistAServerInfoDto vistAServerInfo)
        {
            // Uses the container kept by the constructor, so the view model gets its dependencies
            // from the same container as the base service.
            AccessVerifyViewModel vm = _container.Resolve<AccessVerifyViewModel>();

            vm.VistAServerInfo = vistAServerInfo;
            vm.PivMode = true;

            // Nullable because ShowDialog returns bool?. Dispatcher.Invoke is synchronous, so the
            // lambda has set this before the check below runs.
            bool? verifySuccess = false;
            // The dialog is shown through the application's dispatcher so it runs on the UI thread
            // even when this method is called from another thread.
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
            {
                verifySuccess = renrelio.vbecs.Control.DialogService.DialogService.Instance.ShowDialog(vm);
            }));

            // Both false and null (dialog closed without a result) count as failure.
            if (verifySuccess != true)
            {
                return null;
            }

            return vm;
        }
    }
}
