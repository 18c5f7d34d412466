using System.Threading.Tasks;
using Gardalor.Config;

public interface IPeerToPeerSettingsUpdater : Gardalor.IService
{
	/// <summary>
	/// Both methods return a Task. Await or observe it, or its exceptions go unseen.
	/// </summary>
	Task UpdatePeerToPeerSettingsAsync(CommonConfig config);

	Task RestartPeerToPeerAsync();
}
