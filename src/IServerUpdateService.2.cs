/*
 * Declares server update handling: installing from a path, reading update info, version and state,
 * setting the state, and applying or cancelling.
 */
using Gardalor;
using Gardalor.ServerUpdate;

// ReSharper disable once CheckNamespace
public interface IServerUpdateService : IService
{
	void InstallUpdate(string updatePath);

	ServerUpdateInfo GetUpdateInfo();

	ServerUpdateStates ServerUpdateState { get; }

	string UpdateVersion { get; }

	void SetUpdateState(ServerUpdateStates state);

	void ApplyUpdate();

	void CancelUpdate();
}
