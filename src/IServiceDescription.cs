/*
 * Service adding one read-only ServiceDescription string to IService.
 */
using Gardalor;
using System.ServiceModel;

public interface IServiceDescription: IService
{
    string ServiceDescription { get; }

}
