/*
 * Carries an array of mobile push messages to send for one channel. The setter is protected, so
 * only this class and its subclasses can replace the array.
 */
using System;
using Gardalor.MobilePush;

namespace Gardalor.ClientServer
{
	[GardalorSerializable]
	[Serializable]
	public class MobilePushRequest : CommandRequest
	{
		public MobilePushRunnableMessage[] MessagesToSend { get; protected set; }

		public MobilePushRequest(ServerUrls serverUrls, Guid channelId, AuthInfo authInfo, MobilePushRunnableMessage[] messagesToSend)
			: base(serverUrls, channelId, authInfo)
		{
			MessagesToSend = messagesToSend;
		}
	}
}
