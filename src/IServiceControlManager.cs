/*
 * Gets a connection event source for a service definition and the Windows service status by name.
 */
using System.ServiceProcess;

public interface IServiceControlManager
{
    IConnectionEventSource GetServiceController(ServiceDefinition serviceDefinition);
    ServiceControllerStatus GetServiceStatus(string serviceName);
}
