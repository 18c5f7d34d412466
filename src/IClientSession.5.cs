/*
 * Contract for a session with an event bus, a user name, a session id and a method that sends a
 * core event.
 */
using System;
using Gardalor.RealTimeFrameProviding;

public interface IClientSession
{
	IEventBus EventBus { get; }
	void SendEvent(CoreEvent ev);
	string UserName { get; }
	Guid SessionId { get; }
}
