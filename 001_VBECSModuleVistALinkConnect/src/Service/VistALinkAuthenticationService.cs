using System;
using System.Linq;
using Prism.Events;
using Prism.Logging;
using Unity;
using VBECS.Common2.ClientContext;
using VBECS.Common2.Dto.VistALink;
using VBECS.Common2.Message;
using VBECS.Common2.ServiceContract;
using VBECS.Contract.Events;
using VBECS.Contract.Models.ToastMessage;
using VBECS.Module.VistALinkConnect.ViewModels;
using VBECS.Shared.Contracts;

namespace VBECS.Module.VistALinkConnect.Service
{
    /// <summary>
    /// Signs the user on to VistA when the client starts: with the PIV card's token, else with the
    /// access/verify codes the user enters (changing an expired verify code on the way). The
    /// signed-on VistA user goes into the user context. Runs off the UI thread.
    /// </summary>
    public class VistALinkAuthenticationService
    {
        private readonly IServiceAdapter<IVistAAuthenticationService> _authService;
        private readonly IUserContext _userContext;
        private readonly IUnityContainer _container;
        private readonly ILoggerFacade _logger;
        private readonly IEventAggregator _eventAggregator;
        private readonly IServiceAdapter<IInterfacesService> _interfaceService;

        public VistALinkAuthenticationService(IServiceAdapter<IVistAAuthenticationService> authService, IUserContext userContext, IUnityContainer container,
            ILoggerFacade logger, IEventAggregator eventAggregator, IServiceAdapter<IInterfacesService> interfaceService)
        {
            _authService = authService;
            _userContext = userContext;
            _container = container;
            _logger = logger;
            _eventAggregator = eventAggregator;
            _interfaceService = interfaceService;
        }

        /// <summary>
        /// False when VistA cannot be reached, refuses the token, or the user cancels a dialog.
        /// </summary>
        public bool SignOn()
        {
            var interfaces = _interfaceService.Execute(s => s.GetInterfaces(), false);
            var serverInfo = _authService.Execute(s => s.GetServerInfo(), false);
            if (failed(interfaces.Response) || failed(serverInfo.Response)) return false;

            var endPoint = interfaces.Result.Select(i => i.ExternalVistALinkAttributes?.EndPoint).FirstOrDefault(e => e != null);
            var token = get_token_piv(endPoint);
            if (token != null)
                return signed_on(_authService.Execute(s => s.SignOnWithToken(token), false));

            while (true)
            {
                var accessVerify = get_access_verify(serverInfo.Result);
                if (accessVerify == null) return false;

                var signOn = _authService.Execute(s => s.SignOn(accessVerify.Access, accessVerify.Verify), false);
                if (!signOn.Response.HasException && signOn.Result.VerifyCodeExpired)
                {
                    var changeVerify = get_change_verify();
                    if (changeVerify == null) return false;
                    signOn = _authService.Execute(s => s.ChangeVerifyCode(accessVerify.Access, changeVerify.CurrentVerify, changeVerify.NewVerify), false);
                }

                if (signed_on(signOn)) return true;
            }
        }

        /// <summary>
        /// Stands in for reading the PIV smart card's SSO token for the VistA end point: no card
        /// reader on this machine, so there is never a token (null) and the access/verify codes are asked.
        /// </summary>
        protected virtual string get_token_piv(IVbecsEndPoint endPoint)
        {
            return null;
        }

        /// <summary>
        /// Null when the user cancels the Access/Verify dialog.
        /// </summary>
        protected virtual AccessVerifyViewModel get_access_verify(VistAServerInfoDto vistAServerInfo)
        {
            AccessVerifyViewModel vm = _container.Resolve<AccessVerifyViewModel>();
            vm.VistAServerInfo = vistAServerInfo;
            return show_dialog(vm) ? vm : null;
        }

        /// <summary>
        /// Null when the user cancels the Change Verify Code dialog.
        /// </summary>
        protected virtual ChangeAccessVerifyViewModel get_change_verify()
        {
            ChangeAccessVerifyViewModel vm = _container.Resolve<ChangeAccessVerifyViewModel>();
            return show_dialog(vm) ? vm : null;
        }

        private static bool show_dialog(object vm)
        {
            bool? result = false;
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                result = renrelio.vbecs.Control.DialogService.DialogService.Instance.ShowDialog(vm);
            }));
            return result == true;
        }

        private bool signed_on(IDtoResponseEnvelop<VistASignOnResultDto> signOn)
        {
            if (failed(signOn.Response)) return false;
            _userContext.VistAUser = signOn.Result.User;
            _logger.Log($"Signed on to VistA as {signOn.Result.User.Name} (DUZ {signOn.Result.User.Duz})", Category.Debug, Priority.Low);
            return true;
        }

        private bool failed(DtoResponse response)
        {
            if (!response.HasException) return false;
            _logger.Log(response.Message, Category.Exception, Priority.Medium);
            _eventAggregator.GetEvent<AddToastMessageEvent>().Publish(new AddToastMessageEventPayload(new VistAWarningToastMessage("VistA sign-on", response.Message, null)));
            return true;
        }
    }
}
