/*
 * Client session exposing its state, user name and id, and accepting core events.
 */
using System;
using Gardalor.RealTimeFrameProviding;

public interface IClientSession
{
    ClientInfo SessionState { get; }
    void SendEvent(CoreEvent ev);
    string UserName { get; }
    Guid ClientId { get; }
}
