/*
 * Declares lookups of an observable service from a name source, and of a Windows service's status
 * by name.
 */
using System.ServiceProcess;

// ReSharper disable once CheckNamespace
public interface ConfigApi
{
	IObservableService GetObservableService(IServiceNameSource serviceNameSource);

	ServiceControllerStatus GetServiceStatus(string serviceName);
}
