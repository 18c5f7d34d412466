/*
 * Runs service requests and reads the ServiceControllerStatus of a Windows service by name.
 */
using System.ServiceProcess;

public interface IWindowsServiceController
{
    IPlaybackController ExecuteServiceRequest(IServiceRequest request);

    ServiceControllerStatus GetServiceStatus(string serviceName);
}
