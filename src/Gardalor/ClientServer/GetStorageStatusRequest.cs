/*
 * Payload-free single-object request; the base gets the server URLs, Guid.Empty and the auth info.
 */
using System;

namespace Gardalor.ClientServer
{
    [Serializable]
    [GardalorSerializable]
	public class GetStorageStatusRequest : SingleObjectRequest
	{
        public GetStorageStatusRequest(ServerUrls serverUrls, AuthInfo authInfo)
            : base(serverUrls, Guid.Empty, authInfo)
        {
        }
	}
}
