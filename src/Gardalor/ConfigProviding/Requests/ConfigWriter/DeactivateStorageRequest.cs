/*
 * Serializable command with no payload of its own; it carries only the base request's URLs and
 * credentials.
 */
using System;
using Gardalor.ClientServer;

namespace Gardalor.ConfigProviding.Requests.ConfigWriter
{
    [Serializable]
    [GardalorSerializable]
    public class DeactivateStorageRequest : CommandRequest
    {
        public DeactivateStorageRequest(ServerUrls serverUrls, AuthInfo authInfo)
            : base(serverUrls, Guid.Empty, authInfo)
        {
        }
    }
}
