/*
 * Server update service that downloads a package from a URL, exposes and sets the update state,
 * gives the package path, and starts or cancels the update.
 */
using Gardalor;
using Gardalor.ServerUpdate;

public interface IServerUpdateService: IService  {
	void DownloadUpdate(string url);
	ServerUpdateInfo GetServerUpdateInfo();
	ServerUpdateStates ServerUpdateState { get; }
	string UpdatePackagePath { get; }
	void SetServerUpdateState(ServerUpdateStates state);
	void StartUpdate();
	void CancelUpdate();
}
