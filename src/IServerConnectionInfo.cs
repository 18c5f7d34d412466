/*
 * Read-only description of a server connection, with identifiers, URL, name, a security flag and
 * authorization data.
 */
using Gardalor;
using System;

public interface IServerConnectionInfo
{
    Guid Id { get; }
    string ServerUrl { get; }
    Guid ChannelId { get; }
    bool IsSecure { get; }
    Guid ServerId { get; }
    string ServerName { get; }
    Guid TenantId { get; }
    AuthInfo AuthInfo { get; }
}
