/*
 * Describes a channel that is known only by an identifier string and its credentials. The
 * constructor builds Id from the identifier's hash code. The server, channel and session
 * properties return fixed empty values, and only DisplayName can change.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Config;
using Gardalor;
using Gardalor;
using Gardalor.Server;

internal class HashedEndpoint : IChannelInfo
{
    private string _displayName;

    public string DisplayName
    {
        get { return _displayName; }
        set { _displayName = value; }
    }

    private readonly Guid _id;
    private readonly string _identifier;
    private readonly AuthInfo _auth;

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

    public bool IsSecureChannel
    {
        get { return false; }
    }

    public Guid SessionId
    {
        get { return Guid.Empty; }
    }

    public string Realm
    {
        get { return string.Empty; }
    }

    public Guid ServerId
    {
        get { return Guid.Empty; }
    }

    public string Identifier
    {
        get { return _identifier; }
    }

    public AuthInfo Auth
    {
        get { return _auth; }
    }

    public HashedEndpoint(string identifier, AuthInfo auth)
    {
        _identifier = identifier;
        // The identifier must not be null; two identifiers with equal hash codes get the same Id.
        _id = CreateGuidFromHash(identifier.GetHashCode());
        _auth = auth;
    }

    /// <summary>
    /// The four hash bytes, in the platform's byte order, fill the start of the Guid, and the other
    /// twelve bytes stay zero; a hash of 0 gives Guid.Empty.
    /// </summary>
    private static Guid CreateGuidFromHash(int hash)
    {
        byte[] bytes = new byte[16];
        BitConverter.GetBytes(hash).CopyTo(bytes, 0);
        return new Guid(bytes);
    }
}
