using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding;

public static class ConnectionParameterFactory
{
    public static ServerConnectionInfo TryGetConnectionParameters(ISingleServerConfigReader singleServerConfigReader)
    {
        var authInfo = TryGetAuthInfo(singleServerConfigReader);
        // Credentials are resolved first, so when there is no config or no configuring user the
        // caller gets null and the port settings are never read.
        if (authInfo == null)
            return null;
        return new ServerConnectionInfo(new ServerUrls(TryGetServerUrl(singleServerConfigReader)), authInfo);
    }

    private static AuthInfo TryGetAuthInfo(ISingleServerConfigReader singleServerConfigReader)
    {
        SingleServerConfig singleServerConfig = singleServerConfigReader.TryGetSingleServerConfig();
        if (singleServerConfig == null)
            return null;
        var users = new List<User>(singleServerConfig.Config.Users);
        if (!users.Any(t => t.Group.CanConfigure))
            return null;
        return users.First(t => t.Group.CanConfigure).GetAuthInfo();
    }

    private static string TryGetServerUrl(ISingleServerConfigReader singleServerConfigReader)
    {
        ServerEndpoint portSettings = singleServerConfigReader.GetPortSettings();
        return HttpHelper.BuildUrl("127.0.0.1", portSettings.ServerPort);
    }
}
