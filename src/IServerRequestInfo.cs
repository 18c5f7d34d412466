/*
 * Request description holding request, channel, session and client ids, a server URL, an activity
 * flag and credentials.
 */
using System;

public interface IServerRequestInfo
{
	Guid Id { get; }
	string ServerUrl { get; }
	Guid ChannelId { get; }
	bool IsActive { get; }
	Guid SessionId2 { get; }
	Guid ClientId2 { get; }
	Gardalor.AuthInfo Credentials { get; }
}
