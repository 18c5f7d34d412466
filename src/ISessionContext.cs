/*
 * Session contract exposing client state, user name, session id and credentials, and sending core
 * events.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface ISessionContext
{
    ClientData State { get; }

    void SendEvent(CoreEvent ev);

    string UserName { get; }

    Guid SessionId { get; }

    AuthInfo Credentials { get; }
}
