/*
 * Validates a changed service endpoint, then restarts the affected Windows service. Handle first
 * rejects a port already assigned to another stored service, then a port the operating system
 * reports in use. Either failure throws a field-level BusinessException, so no restart happens.
 * Only after both checks pass does it call restart_service, and a false result becomes a warning
 * on the request's notifier rather than an error.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.ServiceProcess;
using VBECS.CQRS.Messages;
using VBECS.Domain.AppServices;
using VBECS.Domain.Events;
using VBECS.Domain.RepositoryContracts;

namespace VBECS.Domain.Handlings
{
    public class ServiceHandlers : IHandler<ServiceEndPointChangedEvent>
    {
        private readonly IInterfaceRepository _interfaceRepository;
        /// <summary>
        /// Supplies the Notifier that receives the restart warning.
        /// </summary>
        private readonly IRequestContext _requestContext;

        public ServiceHandlers(IInterfaceRepository interfaceRepository, IRequestContext requestContext)
        {
            _interfaceRepository = interfaceRepository;
            _requestContext = requestContext;
        }

        /// <summary>
        /// Checks active TCP connections and listeners, so a port that a process only listens on is
        /// reported busy too.
        /// </summary>
        private bool is_port_busy(int port)
        {
            var props = IPGlobalProperties.GetIPGlobalProperties();
            return props.GetActiveTcpConnections().Any(x => x.LocalEndPoint.Port == port) || props.GetActiveTcpListeners().Any(x => x.Port == port);
        }

        public void Handle(ServiceEndPointChangedEvent @event)
        {
            // The event's own Id is excluded so that keeping the same port does not clash with
            // itself. If two other services already share the port, SingleOrDefault throws instead
            // of returning one.
            var service = _interfaceRepository.GetServices().SingleOrDefault(x => x.Id != @event.Id && x.EndPoint.PortNumber == @event.NewEndPoint.PortNumber);

            if (service != null)
                throw new Common2.Message.BusinessException(Common2.Message.BusinessExceptionEnum.FieldLevelValidation, string.Format("The current service cannot have the same port number as the {0}", service.DisplayName));

            // Runs after the repository check, so a port held by another stored service reports
            // that service's name instead of this generic message.
            if (is_port_busy(@event.NewEndPoint.PortNumber))
                throw new Common2.Message.BusinessException(Common2.Message.BusinessExceptionEnum.FieldLevelValidation, string.Format("The specified port number [{0}] is currently used by the other process", @event.NewEndPoint.PortNumber));

            // A failed restart leaves the validated change in place and only adds a warning.
            if (!restart_service(@event.WindowsServiceName))
                _requestContext.Notifier.AddWarning(VBECS.Common2.Message.BusinessWarningEnum.Miscellaneous, "The service failed to restart. Please contact VBECS support to have the service restarted.");
        }

        /// <summary>
        /// Returns true only when the service ends up Running. Any exception yields false,
        /// including an unknown service name or a wait that passes 10 seconds.
        /// </summary>
        internal static bool restart_service(string windowsServiceName)
        {
            using (ServiceController controller = new ServiceController(windowsServiceName))
            {
                try
                {
                    // Every state other than Stopped is stopped first and then started, so a
                    // paused or pending service is also brought to Running.
                    switch (controller.Status)
                    {
                        case ServiceControllerStatus.Running:
                        case ServiceControllerStatus.StartPending:
                        case ServiceControllerStatus.StopPending:
                        case ServiceControllerStatus.Paused:
                        case ServiceControllerStatus.PausePending:
                        case ServiceControllerStatus.ContinuePending:
                            controller.Stop();
                            controller.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 10));

                            // If the stop has not completed, the service is not started and the
                            // restart counts as failed.
                            if (controller.Status == ServiceControllerStatus.Stopped)
                            {
                                controller.Start();
                                controller.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 10));

                                return controller.Status == ServiceControllerStatus.Running;
                            }
                            else
                                return false;
                        case ServiceControllerStatus.Stopped:
                            controller.Start();
                            controller.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 10));

                            return controller.Status == ServiceControllerStatus.Running;

                        // Reached only for a value outside the statuses listed above.
                        default:
                            return false;
                    }
                }
                catch (Exception) { return false; }
            }

        }
    }
}
