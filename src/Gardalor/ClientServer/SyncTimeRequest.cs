/*
 * Asks for time synchronization; it carries only the URLs and credentials.
 */
using System;

namespace Gardalor.ClientServer
{
	[GardalorSerializable]
	[Serializable]
	public class SyncTimeRequest : CommandRequest
	{
		public SyncTimeRequest(ServerUrls serverUrls, AuthInfo authInfo)
			: base(serverUrls, Guid.Empty, authInfo)
		{
		}
	}
}
