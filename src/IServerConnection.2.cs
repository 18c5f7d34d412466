/*
 * A read-only view of a server connection: its ids, URL, security flag, user and profile details,
 * and credentials.
 */
using System;
using Gardalor;

public interface IServerConnection
{
    Guid Id { get; }
    string ServerUrl { get; }

    Guid SessionId { get; }

    bool IsSecure { get; }
    Guid UserId { get; }

    string UserName { get; }
    Guid ProfileId { get; }
    AuthInfo Credentials { get; }
}
