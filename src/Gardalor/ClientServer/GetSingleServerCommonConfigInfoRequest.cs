/*
 * Defines a serializable request to one server that passes Guid.Empty as its object id, so it
 * names no specific object.
 */
using System;

namespace Gardalor.ClientServer
{
    [Serializable]
    [GardalorSerializable]
    public class GetSingleServerCommonConfigInfoRequest : SingleObjectRequest
    {
        public GetSingleServerCommonConfigInfoRequest(ServerUrls serverUrls, AuthInfo authInfo)
            : base(serverUrls, Guid.Empty, authInfo)
        {
        }
    }
}
