/*
 * Per-client session exposing context, user name and session id, plus a way to send events.
 */
using System;
using Gardalor.RealTimeFrameProviding;

public interface IClientSession
{
    ClientContext Context { get; }

    void SendEvent(CoreEvent ev);
    string UserName { get; }
    Guid SessionId { get; }
}
