/*
 * Read-only identifiers and connection details for a channel, including the server, session,
 * realm, a security flag and auth info.
 */
using System;

#pragma warning disable 1591
#pragma warning disable 1591
public interface IChannelInfo
{
    Guid Id { get; }

    string ServerUrl { get; }

    Guid ChannelId { get; }

    bool IsSecureChannel { get; }

    Guid SessionId { get; }

    string Realm { get; }

    Guid ServerId { get; }

    Gardalor.AuthInfo Auth { get; }
}
#pragma warning restore 1591
