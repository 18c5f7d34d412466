/*
 * Gets a controls object for given service settings, and the Windows service status for a service
 * name.
 */
using System.ServiceProcess;

#pragma warning disable 1591
#pragma warning disable 1591
public interface IServiceStatusProvider
{
    IPlaybackControls GetServiceController(ServiceSettings settings);

    ServiceControllerStatus GetServiceStatus(string serviceName);
}
#pragma warning restore 1591
