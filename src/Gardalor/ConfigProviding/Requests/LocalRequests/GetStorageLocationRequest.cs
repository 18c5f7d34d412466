using System;
using Gardalor.ClientServer;

namespace Gardalor.ConfigProviding.Requests.LocalRequests
{
    /// <summary>
    /// Where the configuration storage stands; the reply is a ServerLocation.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class GetStorageLocationRequest : SingleObjectRequest
    {
        public GetStorageLocationRequest(ServerUrls serverUrls, AuthInfo authInfo)
            : base(serverUrls, Guid.Empty, authInfo)
        {
        }
    }
}
