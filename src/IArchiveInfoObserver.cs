/// <summary>
/// Service that, between Start and Stop, returns archive servers by id. Start takes an observer id,
/// a config getter and a request creator.
/// </summary>
public interface IArchiveInfoObserver : Gardalor.IService {
	void Start(System.Guid observerId, System.Func<Gardalor.Config.CommonConfig> commonConfigGetter, Gardalor.ConfigProviding.Requests.Server.ArchiveInfo.IArchiveInfoRequestCreator archiveInfoRequestCreator);

	void Stop();

	System.Collections.Generic.Dictionary<System.Guid, Gardalor.Archiving.ArchiveServerInfo> GetArchiveServers();
}
