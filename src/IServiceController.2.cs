/*
 * Queries services by search parameters and reports the ServiceControllerStatus of a named
 * service.
 */
using System.ServiceProcess;

public interface IServiceController
{
    IEventSourceBundle QueryService(ServiceSearchParams searchParams);
    ServiceControllerStatus GetServiceStatus(string serviceName);
}
