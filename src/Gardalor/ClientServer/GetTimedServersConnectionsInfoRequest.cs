/*
 * Payload-free single-object request; the base receives only the server URLs, Guid.Empty and the
 * auth info.
 */
using System;

namespace Gardalor.ClientServer
{
    [Serializable]
    [GardalorSerializable]
	public class GetTimedServersConnectionsInfoRequest : SingleObjectRequest
	{
        public GetTimedServersConnectionsInfoRequest(ServerUrls serverUrls, AuthInfo authInfo)
            : base(serverUrls, Guid.Empty, authInfo)
        { }
	}
}
