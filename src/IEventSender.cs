/*
 * Identifies a client session by owner, user name and client id, and sends core events.
 */
using System;
using Gardalor.RealTimeFrameProviding;

public interface IEventSender
{
    ClientContext Owner { get; }
    void SendEvent(CoreEvent ev);
    string UserName { get; }
    Guid ClientId { get; }
}
