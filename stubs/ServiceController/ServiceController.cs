// Stands in for Windows' service manager (System.ServiceProcess.ServiceController), which cannot be had
// on Linux: the services named in services.txt, each with its status kept in memory.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    public class ServiceController : IDisposable
    {
        private static readonly Dictionary<string, ServiceControllerStatus> Services = File
            .ReadAllLines(Path.Combine(AppContext.BaseDirectory, "services.txt"))
            .Select(x => x.Trim()).Where(x => x.Length > 0 && !x.StartsWith("#"))
            .ToDictionary(x => x, x => ServiceControllerStatus.Running, StringComparer.OrdinalIgnoreCase);

        private readonly string _name;

        public ServiceController(string name)
        {
            _name = name;
        }

        public ServiceControllerStatus Status
        {
            get { lock (Services) return Services.TryGetValue(_name ?? "", out var status) ? status : throw new InvalidOperationException($"Service {_name} was not found on computer '.'."); }
        }

        /// <summary>
        /// Sets Stopped at once, while on Windows Stop only sends the request and the status passes
        /// through StopPending.
        /// </summary>
        public void Stop()
        {
            set(ServiceControllerStatus.Running, ServiceControllerStatus.Stopped);
        }

        public void Start()
        {
            set(ServiceControllerStatus.Stopped, ServiceControllerStatus.Running);
        }

        /// <summary>
        /// Ignores the timeout and checks once, unlike the real method, which polls until the
        /// status matches or the timeout passes.
        /// </summary>
        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            if (Status != desiredStatus)
                throw new TimeoutException("Time out has expired and the operation has not been completed.");
        }

        public void Dispose()
        {
        }

        private void set(ServiceControllerStatus from, ServiceControllerStatus to)
        {
            lock (Services)
            {
                if (Status != from)
                    throw new InvalidOperationException($"Cannot {(to == ServiceControllerStatus.Running ? "start" : "stop")} service {_name} on computer '.'.");
                Services[_name] = to;
            }
        }
    }
}
