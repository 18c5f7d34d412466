/*
 * Identifies a server by key and credentials alone and derives its Id from the key's hash code.
 * Every other property returns an empty string, Guid.Empty or false.
 */
using System;
using Gardalor;

internal class ServerInfo2 : IServerRequestInfo
{
    private string _label;
    private readonly Guid _id;
    private readonly string _key;
    private readonly AuthInfo _credentials;

    public string Label
    {
        get { return _label; }
        set { _label = value; }
    }

    public Guid Id
    {
        get { return _id; }
    }

    public string ServerUrl
    {
        get { return string.Empty; }
    }

    public Guid ChannelId
    {
        get { return Guid.Empty; }
    }

    public bool IsActive
    {
        get { return false; }
    }

    public Guid SessionId2
    {
        get { return Guid.Empty; }
    }

    public string UserName
    {
        get { return string.Empty; }
    }

    public Guid ClientId2
    {
        get { return Guid.Empty; }
    }

    public string Key
    {
        get { return _key; }
    }

    public AuthInfo Credentials
    {
        get { return _credentials; }
    }

    public ServerInfo2(string key, AuthInfo credentials)
    {
        _key = key;
        // A null key throws here, because GetHashCode is called on it.
        _id = CreateId(key.GetHashCode());
        _credentials = credentials;
    }

    /// <summary>
    /// Copies the hash's 4 bytes to the start of a zeroed 16-byte array. On little-endian, hash 1
    /// gives 00000001-0000-0000-0000-000000000000. Keys that share a hash code get the same Id.
    /// </summary>
    private static Guid CreateId(int hash)
    {
        var bytes = new byte[16];
        BitConverter.GetBytes(hash).CopyTo(bytes, 0);
        return new Guid(bytes);
    }
}
