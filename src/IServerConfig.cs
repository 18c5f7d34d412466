using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ClientServer.Videowall;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Connection settings for one server, including the session and authentication data used with it.
/// </summary>
public interface IServerConfig
{
    Guid Id { get; }

    string ServerUrl { get; }

    Guid ParentId { get; }

    bool IsSecure { get; }

    Guid SessionId { get; }

    string ServerName { get; }

    Guid ClientId { get; }

    AuthInfo Auth { get; }
}
