/*
 * Holds the host, port, credentials and session id for reaching a server, and builds its URL
 * through UrlBuilder. The parameterless constructor leaves ServerHost null with port 8080 and a
 * fresh session id, while Duplicate copies every field, cloning AuthInfo and keeping the same
 * SessionId.
 */
using System;
using Gardalor;

public class ServerConnection
{
    public string ServerHost;
    private AuthInfo authInfo;
    public AuthInfo AuthInfo
    {
        get { return authInfo; }
        private set { authInfo = value; }
    }

    /// <summary>
    /// Each read creates a new instance, so changes made to one result never reach another.
    /// </summary>
    public static ServerConnection Default
    {
        get { return new ServerConnection(); }
    }
    public int ServerPort = 8080;
    public Guid SessionId = Guid.NewGuid();

    public ServerConnection()
    {
        this.AuthInfo = new AuthInfo();
    }

    public ServerConnection(string host, int port, string userName, string password, UserType userType = UserType.Internal)
    {
        this.ServerHost = host;
        this.ServerPort = port;
        this.AuthInfo = new AuthInfo() { UserName = userName, Password = password, UserType = userType };
    }

    public string ServerUrl
    {
        get { return UrlBuilder.BuildServerUrl(ServerHost, ServerPort); }
    }

    public ServerConnection Duplicate()
    {
        return new ServerConnection()
        {
            ServerPort = this.ServerPort,
            ServerHost = this.ServerHost,
            AuthInfo = this.AuthInfo.Clone(),
            SessionId = this.SessionId,
        };
    }

    public bool IsSecureConnection
    {
        get { return false; }
    }
}
