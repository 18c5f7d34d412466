using System;
using Gardalor.ClientServer;

namespace Gardalor.ConfigProviding.Requests.LocalRequests
{
    /// <summary>
    /// The whole configuration, for editing; the reply is a CommonConfig.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class GetConfigForConfigureRequest : SingleObjectRequest
    {
        public GetConfigForConfigureRequest(ServerUrls serverUrls, AuthInfo authInfo)
            : base(serverUrls, Guid.Empty, authInfo)
        {
        }
    }
}
