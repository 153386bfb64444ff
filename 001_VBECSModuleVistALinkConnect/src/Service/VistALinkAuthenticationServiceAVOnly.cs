/*
 * Replaces one step of VistALinkAuthenticationService: the PIV token lookup is overridden to
 * return null for every endpoint. All other behaviour is inherited unchanged from the base
 * service.
 */
using Unity;
using Prism.Events;
using Prism.Logging;
using VBECS.Common2.ClientContext;
using VBECS.Common2.ServiceContract;
using VBECS.Shared.Contracts;

namespace VBECS.Module.VistALinkConnect.Service
{
    /// <summary>
    /// This mock is used to switch out the piv connection with nothing in this class
    /// </summary>
    /// <seealso cref="VBECS.Module.VistALinkConnect.Service.VistALinkAuthenticationService" />
    internal class VistALinkAuthenticationServiceAVOnly : VistALinkAuthenticationService
    {
        private readonly IUnityContainer _container;
        /// <summary>
        /// Passes all six dependencies straight to the base constructor and also keeps the
        /// container in its own field.
        /// </summary>
        public VistALinkAuthenticationServiceAVOnly(IServiceAdapter<IVistAAuthenticationService> authService, IUserContext userContext, IUnityContainer container, ILoggerFacade logger, IEventAggregator eventAggregator, IServiceAdapter<IInterfacesService> interfaceService) : base(authService, userContext, container, logger, eventAggregator, interfaceService)
        {
            _container = container;
        }

        protected override string get_token_piv(IVbecsEndPoint endPoint)
        {
            return null;
        }
    }
}
