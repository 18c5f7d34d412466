/*
 * Finds a service worker by query and reads the controller status of a Windows service by name.
 */
using System.ServiceProcess;

public interface IServiceManager
{
    INotifyingWorker FindService(ServiceQuery query);

    ServiceControllerStatus GetServiceStatus(string serviceName);
}
