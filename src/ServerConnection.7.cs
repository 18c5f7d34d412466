/*
 * Holds a server login profile of host, port, credentials and an InstanceId, with helpers that
 * build the server URL and split a domain out of a "user@domain" name. Clone copies the
 * credentials through AuthInfo.Clone but keeps the InstanceId, so a copy still carries the
 * original's identity.
 */
using System;
using System.Linq;
using Gardalor;

/// <summary>
/// Профиль входа на сервер
/// </summary>
public class ServerConnection
{
    public string Host; // server
    private AuthInfo credentials;

    public AuthInfo Credentials
    {
        get
        {
            return credentials;
        }
        private set
        {
            credentials = value;
        }
    }

    /// <summary>
    /// Each read builds a new profile with a fresh InstanceId, so two Empty values never share one.
    /// </summary>
    public static ServerConnection Empty
    {
        get
        {
            return new ServerConnection();
        }
    }

    public int Port = 8080; // port
    
    public Guid InstanceId = Guid.NewGuid();

    public ServerConnection()
    {
        Credentials = new AuthInfo();
    }

    public ServerConnection(string server, int port, string userName, string password)
    {
        Host = server;
        Port = port;
        Credentials = new AuthInfo() { UserName = userName, Password = password };
    }

    public string ServerUrl
    {
        get
        {
            return WebUtilities.BuildServerUrl(Host, Port);
        }
    }

    public ServerConnection Clone()
    {
        return new ServerConnection()
        {
            Port = Port,
            Host = Host,
            Credentials = Credentials.Clone(),
            InstanceId = InstanceId
        };
    }

    public bool HasUserDomain
    {
        //домен
        get { return !Credentials.IsExternalUser && Credentials.UserName.Contains('@'); }
    }

    public string UserNameWithoutDomain
    {
        get
        {
            if (!HasUserDomain)
                return Credentials.UserName;
            else
                return Credentials.UserName.Split('@')[0];
        }
    }

    public string DomainName
    {
        get
        {
            // For "user@corp@lan" Split gives three parts, so the domain is "corp" and the rest is
            // dropped.
            if (!HasUserDomain)
                return "";
            else
                return Credentials.UserName.Split('@')[1];
        }
    }
}
