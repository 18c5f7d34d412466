/*
 * Service that returns ServerUpdateInfo describing a server update.
 */
using Gardalor;
using Gardalor.ServerUpdate;

public interface IServerUpdateInfoProvider : IService {
    ServerUpdateInfo GetUpdateInfo();
}
