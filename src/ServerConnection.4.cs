/*
 * Holds the host, port and credentials used to reach a server and derives its base URL from host
 * and port. Clone gives the copy its own credentials via AuthInfo.Clone but the same InstanceId,
 * so a copy still matches its source by id.
 */
using System;
using System.Windows;
using Gardalor;
using Gardalor.CommonObjects;
using Gardalor.Debugging;
using Gardalor.GorizontSystem.ObjectsByTypes;

public class ServerConnection
{
    public string Tag;
    public string Host;
    private AuthInfo _credentials;
    public AuthInfo Credentials { get => _credentials; private set => _credentials = value; }

    /// <summary>
    /// Each read builds a new instance, so callers never share one default; it has port 8080, a
    /// null Host and a new AuthInfo.
    /// </summary>
    public static ServerConnection Default { get => new ServerConnection(); }
    public int Port = 8080;
    public Guid InstanceId = Guid.NewGuid();

    public ServerConnection()
    {
        Credentials = new AuthInfo();
    }

    public ServerConnection(string host, int port, string userName, string password, UserType userType = UserType.Internal)
    {
        Host = host;
        Port = port;
        Credentials = new AuthInfo { UserName = userName, Password = password, UserType = userType };
    }

    public string ServerUrl => HttpHelper.BuildBaseUrl(Host, Port);

    public ServerConnection Clone()
    {
        // The initializer runs after the parameterless constructor, so it replaces that
        // constructor's AuthInfo and overwrites the freshly generated InstanceId.
        return new ServerConnection
            {Port = Port, Host = Host, Credentials = Credentials.Clone(), InstanceId = InstanceId, Tag = Tag};
    }

    public bool IsSecure { get => false; }
}
