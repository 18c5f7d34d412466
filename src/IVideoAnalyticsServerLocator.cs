using System;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;

// ReSharper disable once CheckNamespace
// ReSharper disable once InconsistentNaming
public interface IVideoAnalyticsServerLocator : IService
{
	/// <summary>
	/// All lookups are asynchronous; two take AuthInfo, while the channel lookup takes only the
	/// Guid.
	/// </summary>
	Task<ServerUrls> GetVideoAnalyticsServerUrlsAsync(SecChannel secChannel, AuthInfo authInfo);

	// ReSharper disable once InconsistentNaming
	Task<ServerUrls> GetServerUrlsByChannelAsync(Guid channelId);

	// ReSharper disable once InconsistentNaming
	Task<bool> IsAnalyticsAvailableAsync(IAnalyticsRequest syncSmbCfg, AuthInfo authInfo);
}
