/*
 * Service that updates peer-to-peer settings from a common config and reloads them, both
 * asynchronously.
 */
using System.Threading.Tasks;

public interface IPeerSettingsService : Gardalor.IService
{
	Task UpdatePeerToPeerSettingsAsync(Gardalor.Config.CommonConfig config);
	Task ReloadPeerSettings();
}
