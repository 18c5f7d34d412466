/*
 * Builds an authenticated connection to the local server from the single-server configuration.
 * Credentials come from a configured user whose group can configure, and the URL comes from the
 * configured server port on the loopback address. Returns null when there is no configuration or
 * no such user.
 */
using System.Linq;
using Gardalor;
using Gardalor.Config;
using Gardalor.ConfigProviding;

public static class ConnectionParameterResolver {
    public static AuthenticatedConnection TryGetConnectionParameters(ISingleServerConfigReader singleServerConfigReader) {
        var authInfo = TryGetAuthInfo(singleServerConfigReader);
        if ( authInfo == null ) {
            return null;
        }

        // The URL is read only after credentials resolve, so a missing admin never touches the
        // port settings.
        var serverUrl = TryGetServerUrl(singleServerConfigReader);
        return new AuthenticatedConnection(serverUrl, authInfo);
    }

    private static AuthInfo TryGetAuthInfo(ISingleServerConfigReader singleServerConfigReader) {
        var singleServerConfig = singleServerConfigReader.TryGetSingleServerConfig();
        if ( singleServerConfig == null ) {
            return null;
        }
        var users = singleServerConfig.Config.Users.ToList();
        if ( users.Any(t => t.Group.CanConfigure) == false ) {
            return null;
        }
        // When several users can configure, the first in list order wins.
        User admin = users.First(t => t.Group.CanConfigure);
        return admin.GetAuthInfo();
    }

    private static string TryGetServerUrl(ISingleServerConfigReader singleServerConfigReader) {
        var port = singleServerConfigReader.GetPortSettings().ServerPort;
        return HttpHelper.BuildUrl("127.0.0.1", port);
    }
}
