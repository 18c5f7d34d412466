/*
 * Service that builds a runnable status collector from service settings and reads a Windows
 * service's status by name.
 */
namespace Gardalor
{
    using Gardalor.ControllerStatusCollection;
    using System.ServiceProcess;

    public interface IServiceStatusProvider : IService
    {
        IRunnableTask CreateStatusCollector(ServiceSettings settings);

        ServiceControllerStatus GetWindowsServiceStatus(string serviceName);
    }
}
