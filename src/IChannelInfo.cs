/*
 * Read-only description of a channel: its ids, server URL, server id and name, enabled state,
 * session id and authentication info.
 */
#region

using System;
using Gardalor;

#endregion

public interface IChannelInfo
{
    Guid Id { get; }
    string ServerUrl { get; }
    Guid ChannelId { get; }

    bool IsEnabled { get; }
    Guid ServerId { get; }
    string ServerName { get; }
    Guid SessionId { get; }
    AuthInfo Auth { get; }
}
