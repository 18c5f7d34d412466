/*
 * Server update contract: set the update URL, read update info, start or cancel an update, and
 * read or set the state and update version.
 */
namespace Gardalor
{
    using Gardalor.ServerUpdate;

    public interface IServerUpdateService : IService
    {
        void SetUpdateUrl(string url);
        ServerUpdateInfo GetUpdateInfo();
        void CancelUpdate();
        void SetServerUpdateState(ServerUpdateStates state);
        void StartUpdate();

        ServerUpdateStates ServerUpdateState { get; }

        string UpdateVersion { get; }
    }
}
