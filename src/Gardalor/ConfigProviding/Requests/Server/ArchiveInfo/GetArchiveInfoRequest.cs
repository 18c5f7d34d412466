/*
 * Serializable query with no payload, addressed only by the base request's URLs and credentials.
 */
using System;
using Gardalor.ClientServer;

namespace Gardalor.ConfigProviding.Requests.Server.ArchiveInfo
{
    [Serializable]
    [GardalorSerializable]
    public class GetArchiveInfoRequest : SingleObjectRequest
    {
        public GetArchiveInfoRequest(ServerUrls serverUrls, AuthInfo authInfo)
            : base(serverUrls, Guid.Empty, authInfo)
        {
        }
    }
}
