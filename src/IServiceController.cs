/*
 * Queries a tracked service and returns the Windows service status for a service name.
 */
#region

using Gardalor.Analysis.iLex.Config;
using System.ServiceProcess;

#endregion

public interface IServiceController
{
    ILifecycleNotifier QueryService(ServiceQuery tracking);
    ServiceControllerStatus GetServiceStatus(string name);
}
