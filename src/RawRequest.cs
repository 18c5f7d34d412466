/*
 * Describes a raw HTTP request by function name and credentials; every other connection property
 * returns an empty or false constant.
 */
using System;

using Gardalor;

internal class RawRequest : IConnectionDescriptor
{
    public string ClientName { get; set; }

    public Guid Id { get; }

    public string ServerUrl => string.Empty;

    public Guid ChannelId => Guid.Empty;

    public bool IsActive => false;

    public Guid ServerId => Guid.Empty;

    public string ChannelName => string.Empty;

    public Guid UserId => Guid.Empty;

    public string RequestType { get; }

    public AuthInfo Credentials { get; }

    public RawRequest(string requestType, AuthInfo credentials)
    {
        RequestType = requestType;
        // The name's hash fills the first 4 bytes of an otherwise zero Guid, so equal names in one
        // process give equal Ids.
        Id = CreateId(requestType.GetHashCode());
        Credentials = credentials;
    }

    private static Guid CreateId(int hash)
    {
        var bytes = new byte[16];
        BitConverter.GetBytes(hash).CopyTo(bytes, 0);
        return new Guid(bytes);
    }
}
