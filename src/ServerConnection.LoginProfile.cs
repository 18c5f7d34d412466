/*
 * Holds one server connection profile: host, port, protocol, credentials, authentication mode and
 * an Id. The constructors fill these fields. Protocol resolves the effective scheme, with Cloud
 * mode forcing Https. ServerUrl builds the address from the resolved values, and Duplicate makes a
 * copy that keeps the same Id.
 */
using System;

public partial class ServerConnection
{
    public string Description;
    public string Host;
    private Gardalor.Network.NetworkProtocol _protocol;
    private Gardalor.AuthInfo _credentials;
    private Gardalor.AuthenticationMode _authenticationMode;

    public int Port = NetworkHelper.DefaultPort;
    /// <summary>
    /// Each new instance gets a fresh Id, but Duplicate overwrites it so that a copy keeps the
    /// source's Id.
    /// </summary>
    public Guid Id = Guid.NewGuid();

    public ServerConnection()
    {
        Credentials = new Gardalor.AuthInfo();
    }

    [Obsolete("Используйте конструктор с явным заданием протокола подключения", false)]
    public ServerConnection(string host, int port, string userName, string password, Gardalor.UserType userType = Gardalor.UserType.Internal)
    {
        Host = host;
        Port = port;
        // The protocol is inferred from the port alone: only NetworkHelper.SecurePort gives Https,
        // and any other port gives Http.
        _protocol = port == NetworkHelper.SecurePort ? Gardalor.Network.NetworkProtocol.Https : Gardalor.Network.NetworkProtocol.Http;
        Credentials = new Gardalor.AuthInfo
        {
            UserName = userName, Password = password, UserType = userType
        };
    }

    public ServerConnection(string host, int port, Gardalor.Network.NetworkProtocol protocol, string userName, string password, Gardalor.UserType userType = Gardalor.UserType.Internal, Gardalor.AuthenticationMode authenticationMode = Gardalor.AuthenticationMode.Default)
    {
        Host = host;
        Port = port;
        _protocol = protocol;
        AuthenticationMode = authenticationMode;
        Credentials = new Gardalor.AuthInfo
        {
            UserName = userName, Password = password, UserType = userType
        };
    }

    public static ServerConnection Default
    {
        // A new empty profile is built on every read, so changes to one result never reach
        // another.
        get { return new ServerConnection(); }
    }

    public Gardalor.AuthInfo Credentials
    {
        get { return _credentials; }
        private set { _credentials = value; }
    }

    public Gardalor.AuthenticationMode AuthenticationMode
    {
        get { return _authenticationMode; }
        private set { _authenticationMode = value; }
    }

    public Gardalor.Network.NetworkProtocol Protocol
    {
        // Cloud mode overrides the stored value: with Cloud this returns Https even when _protocol
        // holds Http, and the setter still writes _protocol.
        get { return AuthenticationMode == Gardalor.AuthenticationMode.Cloud ? Gardalor.Network.NetworkProtocol.Https : _protocol; }
        set { _protocol = value; }
    }

    public string ServerUrl
    {
        get { return NetworkHelper.BuildServerUrl(Host, Port, Protocol); }
    }

    public ServerConnection Duplicate()
    {
        // Protocol copies the effective value, so a Cloud source that stores Http yields a copy
        // whose stored _protocol is Https.
        return new ServerConnection
        {
            Port = Port,
            Host = Host,
            Credentials = Credentials.Clone(),
            Id = Id,
            Protocol = Protocol,
            Description = Description,
            AuthenticationMode = AuthenticationMode
        };
    }
    public bool IsLegacy => false;
}
