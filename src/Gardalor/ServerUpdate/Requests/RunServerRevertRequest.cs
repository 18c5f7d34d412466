/*
 * Command request to the given server URLs with authentication info and Guid.Empty as its
 * identifier; it carries no other data.
 */
using System;
using Gardalor.ClientServer;

namespace Gardalor.ServerUpdate.Requests
{
    [Serializable]
    [GardalorSerializable]
    public class RunServerRevertRequest : CommandRequest
    {
        public RunServerRevertRequest(ServerUrls serverUrls, AuthInfo authInfo)
            : base(serverUrls, Guid.Empty, authInfo)
        {
        }
    }
}
