/*
 * Builds an archive-info request from the client app's current user and credentials.
 */
using Gardalor.ClientServer;
using Gardalor.Config;
using CommonTools;

namespace Gardalor.ConfigProviding.Requests.Server.ArchiveInfo
{
    public class ClientAppArchiveInfoRequestCreator : IArchiveInfoRequestCreator
    {
        public GetArchiveInfoRequest CreateRequest()
        {
            var user = App.CurrentUser;
            var serverInfo = App.CurrentCredentials;
            // If either value is missing, it returns a request with an empty URL and a default
            // AuthInfo instead of null, so callers always get a request.
            if (user == null || serverInfo == null)
                return new GetArchiveInfoRequest(new ServerUrls(string.Empty), new AuthInfo());

            var authInfo = user.GetAuthInfo();
            return new GetArchiveInfoRequest(new ServerUrls(serverInfo.ServerUrl), authInfo);
        }
    }
}
