/*
 * Service returning server update information.
 */
using Gardalor;
using Gardalor.ServerUpdate;

public interface IServerUpdateService : IService
{
    ServerUpdateInfo GetServerUpdateInfo();
}
