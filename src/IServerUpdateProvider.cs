/*
 * Service that returns server update information.
 */
using Gardalor;
using Gardalor.ServerUpdate;

public interface IServerUpdateProvider : IService
{
    ServerUpdateInfo GetUpdateInfo();
}
