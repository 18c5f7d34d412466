/*
 * Looks up which video analytics server a camera is bound to in the servers configuration and
 * returns that server's URLs for the current network protocol. The work runs synchronously and is
 * wrapped in completed tasks. The SecChannel overload ignores authInfo and uses only the channel
 * id. CheckAccessAsync grants access to every request.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.Network;

    internal class VideoAnalyticsServerUrlProvider : IService, IVideoAnalyticsService
    {
        readonly IServersConfigReader _serversConfigReader;


        public VideoAnalyticsServerUrlProvider(IServersConfigReader serversConfigReader)
        {
            _serversConfigReader = serversConfigReader;
        }

        public async Task<ServerUrls> GetVideoAnalyticsServerUrlsAsync(Gardalor.Config.SecChannel secChannel, AuthInfo authInfo)
        {
            return await GetVideoAnalyticsServerUrlsAsync(secChannel.Id);
        }

        public Task<ServerUrls> GetVideoAnalyticsServerUrlsAsync(Guid cameraGuid)
        {
            return Task.FromResult(GetVideoAnalyticsServerUrlsSync(cameraGuid));
        }

        public Task<bool> CheckAccessAsync(CameraAnalyticsSettings settings, AuthInfo authInfo)
        {
            return Task.FromResult(true);
        }

        #region Служебные методы

        ServerUrls GetVideoAnalyticsServerUrlsSync(Guid cameraGuid)
        {
            // The configuration is read on every call, so a changed binding takes effect on the
            // next lookup.
            var servers = _serversConfigReader.GetConfig();

            if (!servers.ChannelBindings.TryGetValue(cameraGuid, out var binding))
            {
                // A camera with no channel binding gets empty URLs rather than an exception.
                return ServerUrls.Empty;
            }

            var guid = binding.VideoAnalyticsServerId;
            var secServer = servers.Servers.FirstOrDefault(server => server.Id == guid);
            // The protocol is read at call time, so the same server can yield different URLs
            // between calls.
            var proto = UserCredentialsController.GetNetworkProtocol();
            return secServer.GetServerUrls(proto);
        }

        #endregion
    }
