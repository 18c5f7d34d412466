/*
 * Defines a request tied to a user session, plus a keep-alive subtype. SessionRequest assigns the
 * session id to the inherited UserSessionId after the base constructor has run.
 * ClientSessionKeepAliveRequest adds nothing, so only its type marks a request as a keep-alive.
 */
using System;

namespace Gardalor.ClientServer
{
	/// <summary>
	/// Запрос подтверждения актуальности сессии пользователя.
	/// </summary>
	[GardalorSerializable]
	[Serializable]
	public class SessionRequest : SingleObjectRequest
	{
		public SessionRequest(ServerUrls serverUrls, Guid channelId,
			AuthInfo authInfo, Guid sessionId)
			: base(serverUrls, channelId, authInfo)
		{
			UserSessionId = sessionId;
		}
	}

	/// <summary>
	/// Запрос подтверждения актуальности сессии пользователя.
	/// </summary>
	[GardalorSerializable]
	[Serializable]
	public class ClientSessionKeepAliveRequest : SessionRequest
	{
		public ClientSessionKeepAliveRequest(ServerUrls serverUrls, Guid channelId,
			AuthInfo authInfo, Guid sessionId)
			: base(serverUrls, channelId, authInfo, sessionId)
		{
		}
	}
}
