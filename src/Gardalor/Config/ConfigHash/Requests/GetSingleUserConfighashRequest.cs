/*
 * Request for a single user's config hash; it passes Guid.Empty as the object id to
 * SingleObjectRequest.
 */
using System;
using Gardalor.ClientServer;

namespace Gardalor.Config.ConfigHash.Requests
{
	[Serializable]
	[GardalorSerializable]
	public class GetSingleUserConfigHashRequest : SingleObjectRequest
	{
		public GetSingleUserConfigHashRequest(ServerUrls serverUrls, AuthInfo authInfo)
			: base(serverUrls, Guid.Empty, authInfo)
		{ }
	}
}
