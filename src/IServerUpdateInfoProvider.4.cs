/*
 * Service exposing server update information.
 */
using Gardalor;
using Gardalor.ServerUpdate;

public interface IServerUpdateInfoProvider : IService
{
    ServerUpdateInfo GetUpdateInfo();
}
