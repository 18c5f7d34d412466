/*
 * Asks for the output sound codec of one channel; it carries nothing beyond the base values.
 */
using System;

namespace Gardalor.ClientServer
{
	[GardalorSerializable]
	[Serializable]
	public class GetOutputSoundCodecRequest : SingleObjectRequest
	{
		public GetOutputSoundCodecRequest(ServerUrls serverUrls, Guid channelId, AuthInfo authInfo)
			: base(serverUrls, channelId, authInfo)
		{
		}
	}
}
