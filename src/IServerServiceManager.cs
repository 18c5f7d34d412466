/*
 * Handles client auth requests and reports the status of a Windows service by name.
 */
using System.ServiceProcess;

public interface IServerServiceManager
{
    IConnectionMonitor ProcessAuthRequest(ClientAuthRequest request);

    ServiceControllerStatus GetServiceStatus(string serviceName);
}
