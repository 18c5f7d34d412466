/*
 * Gives IConnectionEvents for a ConnectionTarget, and a Windows service's ServiceControllerStatus
 * looked up by service name.
 */
using Gardalor;
using System.ServiceProcess;
using Gardalor.SelfDiagnostics;

public interface IServiceControllerAccess
{
    IConnectionEvents GetConnectionEvents(ConnectionTarget target);

    ServiceControllerStatus GetServiceStatus(string serviceName);
}
