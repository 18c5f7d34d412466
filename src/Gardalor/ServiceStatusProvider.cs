namespace Gardalor
{
    using System;
    using System.ServiceProcess;
    using Gardalor.ControllerStatusCollection;

    /// <summary>
    /// Makes the service that DaemonService runs the program in, and reads the state of Windows
    /// services through ServiceController (which Mono does not implement).
    /// </summary>
    internal class ServiceStatusProvider : IServiceStatusProvider
    {
        public IRunnableTask CreateStatusCollector(ServiceSettings settings)
        {
            return new ServiceTask(settings.Name);
        }

        public ServiceControllerStatus GetWindowsServiceStatus(string serviceName)
        {
            using (var controller = new ServiceController(serviceName))
            {
                return controller.Status;
            }
        }

        /// <summary>
        /// The service itself: Start hands it to the service host (the Windows service manager, or
        /// mono-service), which calls OnStart when it starts and OnStop when it stops; Stop is
        /// ServiceBase's own.
        /// </summary>
        private class ServiceTask : ServiceBase, IRunnableTask
        {
            public event EventHandler ProgressChanged;
            public event EventHandler Started;
            public event EventHandler Stopped;
            public event EventHandler Failed;

            public ServiceTask(string serviceName)
            {
                ServiceName = serviceName;
            }

            public void Start()
            {
                Run(this);
            }

            protected override void OnStart(string[] args)
            {
                ProgressChanged?.Invoke(this, EventArgs.Empty);
                Started?.Invoke(this, EventArgs.Empty);
            }

            protected override void OnStop()
            {
                Stopped?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
