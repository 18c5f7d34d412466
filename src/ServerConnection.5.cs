/*
 * Holds one server endpoint's host, port, label and credentials, and builds its URL from host and
 * port. Duplicate makes a new object that keeps the same InstanceId.
 */
using System;
using Gardalor;

public class ServerConnection
{
    public string Label;
    public string Host;

    private AuthInfo _authInfo;

    public AuthInfo AuthInfo
    {
        get { return _authInfo; }
        private set { _authInfo = value; }
    }

    public static ServerConnection Default
    {
        get { return new ServerConnection(); }
    }

    public int Port = 8080;
    /// <summary>
    /// This initializer runs for every constructor, so each new object gets a fresh Guid, including
    /// each one returned by Default, unless Duplicate overwrites it.
    /// </summary>
    public Guid InstanceId = Guid.NewGuid();

    public ServerConnection()
    {
        AuthInfo = new AuthInfo();
    }

    public ServerConnection(string host, int port, string userName, string password, UserType userType = UserType.Internal)
    {
        Host = host;
        Port = port;
        AuthInfo = new AuthInfo { UserName = userName, Password = password, UserType = userType };
    }

    public string ServerUrl
    {
        get { return UrlHelper.GetServerUrl(Host, Port); }
    }

    public ServerConnection Duplicate()
    {
        // InstanceId is copied rather than regenerated, so the duplicate keeps the original's
        // identity.
        return new ServerConnection
        {
            Port = Port,
            Host = Host,
            AuthInfo = AuthInfo.Clone(),
            InstanceId = InstanceId,
            Label = Label
        };
    }

    public bool IsEncrypted
    {
        get { return false; }
    }
}
