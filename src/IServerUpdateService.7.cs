/*
 * Service returning a ServerUpdateInfo through a single parameterless call.
 */
using Gardalor;
using Gardalor.ServerUpdate;
using System.ServiceModel;

public interface IServerUpdateService: IService
{
    ServerUpdateInfo GetServerUpdateInfo();
}
