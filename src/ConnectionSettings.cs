/*
 * Holds where and how to reach a server: host, port, protocol, authentication mode, credentials
 * and an instance id. The protocol getter forces HTTPS in cloud mode, and ServerUrl builds the
 * address from host, port and that effective protocol.
 */
using System;

using Gardalor;
using Gardalor.Network;

public class ConnectionSettings
{
    #region Properties

    public string Description;

    public string Host;

    /// <summary>
    /// Stays at HttpHelper.DefaultPort only when the parameterless constructor is used.
    /// </summary>
    public int Port = HttpHelper.DefaultPort;
    private AuthInfo credentials;

    /// <summary>
    /// A new Guid per constructed instance; Clone copies it over, so a clone shares its source's
    /// id.
    /// </summary>
    public Guid InstanceId = Guid.NewGuid();

    private NetworkProtocol _protocol;

    private AuthenticationMode _authenticationMode;

    public AuthInfo AuthInfo
    {
        get { return credentials; }
        private set { credentials = value; }
    }

    public static ConnectionSettings Default
    {
        get { return new ConnectionSettings(); }
    }

    /// <summary>
    /// Starts with an empty AuthInfo so the AuthInfo property is not null; Default returns a new
    /// instance on each read.
    /// </summary>
    public ConnectionSettings()
    {
        this.AuthInfo = new AuthInfo();
    }

    [Obsolete("Use the designer with an explicit connection of the connection protocol")]
    public ConnectionSettings(string address, int port,
        string login, string password, UserType userType = UserType.Internal)
    {
        this.Host = address;
        this.Port = port;
        // The protocol is inferred from the port: HttpHelper.SecurePort gives HTTPS, any other
        // port HTTP, and AuthenticationMode keeps its zero value.
        this._protocol = port == HttpHelper.SecurePort ? NetworkProtocol.Https : NetworkProtocol.Http;
        this.AuthInfo = new AuthInfo()
        {
            UserName = login, Password = password, UserType = userType,
        };
    }

    public ConnectionSettings(string server, int port, NetworkProtocol protocol,
        string userLogin, string userPassword,
        UserType userType = UserType.Internal,
        AuthenticationMode authenticationMode = AuthenticationMode.Default)
    {
        this.Host = server;
        this.Port = port;
        this._protocol = protocol;
        this.AuthenticationMode = authenticationMode;
        this.AuthInfo = new AuthInfo()
        {
            UserName = userLogin, Password = userPassword, UserType = userType,
        };
    }

    public AuthenticationMode AuthenticationMode
    {
        get { return _authenticationMode; }
        private set { _authenticationMode = value; }
    }

    public NetworkProtocol Protocol
    {
        get
        {
            // Cloud mode overrides the stored protocol, so setting Protocol to Http has no visible
            // effect while AuthenticationMode is Cloud.
            if (AuthenticationMode == AuthenticationMode.Cloud)
            {
                return NetworkProtocol.Https;
            }
            return _protocol;
        }
        set { _protocol = value; }
    }

    public string ServerUrl
    {
        get
        {
            return HttpHelper.BuildUrl(Host, Port, Protocol);
        }
    }

    #endregion

    public ConnectionSettings Clone()
    {
        // Protocol is read through its getter, so a Cloud source gives the clone a stored HTTPS
        // protocol; AuthInfo is cloned, not shared.
        return new ConnectionSettings()
        {
            Port = this.Port,
            Host = this.Host,
            AuthInfo = this.AuthInfo.Clone(),
            InstanceId = this.InstanceId,
            Protocol = this.Protocol,
            Description = this.Description,
            AuthenticationMode = this.AuthenticationMode,
        };
    }

    public bool IsLegacyMode
    {
        get
        {
            return false;
        }
    }

    public NetworkProtocol GetProtocol()
    {
        // In silent mode HTTP is returned whatever Protocol holds, even for cloud settings.
        if (AppEnvironment.IsSilentMode)
        {
            return NetworkProtocol.Http;
        }
        return Protocol;
    }
}
