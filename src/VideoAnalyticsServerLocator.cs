/*
 * Resolves the video analytics server URLs for a channel from the servers configuration. Both
 * public lookups end in GetChannelVideoAnalyticsServerUrls, which finds the channel's binding and
 * the bound server, then builds URLs for the current session's network protocol. A channel with no
 * binding gives ServerUrls.Empty. The access check reports true for any input.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding;

internal class VideoAnalyticsServerLocator : IService, IFeatureMarker
{
	private readonly IServersConfigReader _serversConfigReader;

	public VideoAnalyticsServerLocator(IServersConfigReader serversConfigReader)
	{
		_serversConfigReader = serversConfigReader;
	}


	/// <summary>Возвращает IP-адрес VA-сервера</summary>
	public async Task<ServerUrls> GetVideoAnalyticsServerUrlsAsync(SecChannel secChannel, AuthInfo authInfo)
	{
		// The lookup depends only on the channel id.
		return await GetServerUrlsById(secChannel.Id);
	}

	/// <summary>Возвращает IP-адрес VA-сервера</summary>
	public Task<ServerUrls> GetServerUrlsById(Guid channelId)
	{
		// The lookup runs synchronously; its result is wrapped in a completed task.
		return Task.FromResult(GetChannelVideoAnalyticsServerUrls(channelId));
	}

	public Task<bool> CheckServerAccessAsync(CameraAnalyticsConfig config, AuthInfo authInfo)
	{
		return Task.FromResult(true);
	}


	private ServerUrls GetChannelVideoAnalyticsServerUrls(Guid channelId)
	{
		// The config is fetched anew on every call.
		var serversConfig = _serversConfigReader.GetConfig();

		if (!serversConfig.ChannelBindings.TryGetValue(channelId, out var channelBindings))
		{
			return ServerUrls.Empty;
		}

		var vaServer = serversConfig.Servers.FirstOrDefault(server => server.Id == channelBindings.VideoAnalyticsServerId);
		// The URLs are built for the network protocol of the current session.
		var networkProtocol = SessionContext.GetNetworkProtocol();
		return vaServer.GetServerUrls(networkProtocol);
	}
}
