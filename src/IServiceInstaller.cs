/*
 * Finds a service by query and reads a Windows service's controller status by name.
 */
using System.ServiceProcess;

public interface IServiceInstaller
{
    IServiceControl FindService(ServiceQuery query);

    ServiceControllerStatus GetServiceStatus(string serviceName);
}
