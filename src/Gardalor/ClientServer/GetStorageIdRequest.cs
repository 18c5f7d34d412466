/*
 * Payload-free single-object request; the base gets the server URLs, Guid.Empty and the auth info.
 */
using System;

namespace Gardalor.ClientServer
{
    [Serializable]
    [GardalorSerializable]
	public class GetStorageIdRequest : SingleObjectRequest
	{
        public GetStorageIdRequest(ServerUrls serverUrls, AuthInfo authInfo)
            : base(serverUrls, Guid.Empty, authInfo)
        {
        }
	}
}
