using Gardalor.ClientServer;
using Gardalor.Config;

namespace Gardalor.ConfigProviding.Requests.Server.ArchiveInfo
{
    public class ServerAppArchiveInfoRequestCreator : IArchiveInfoRequestCreator
    {
        private readonly ISingleServerConfigReader _singleServerConfigReader;

        public ServerAppArchiveInfoRequestCreator(ISingleServerConfigReader singleServerConfig)
        {
            _singleServerConfigReader = singleServerConfig;
        }

        /// <summary>
        /// Builds a local HTTP request to this server's own port, authenticated as the configured
        /// super user.
        /// </summary>
        public GetArchiveInfoRequest CreateRequest()
        {
            var serverUrls = new ServerUrls(HttpHelper.BuildHttpUrl(_singleServerConfigReader.GetPortSettings().ServerPort));
            // TryGetSingleServerConfig may return null when the config cannot be read; in that case
            // the request is built without super user credentials.
            CommonConfig conf = _singleServerConfigReader.TryGetSingleServerConfig()?.Config;
            var authInfo = AuthInfo.CreateFromStrings(conf?.SuperUser, conf?.SuperPass);

            return new GetArchiveInfoRequest(serverUrls, authInfo);
        }
    }
}
