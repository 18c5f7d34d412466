/*
 * Command request to start a server update. It carries the server addresses and credentials, and
 * passes Guid.Empty as the base constructor's middle argument.
 */
using System;
using Gardalor.ClientServer;

namespace Gardalor.ServerUpdate.Requests
{
    [Serializable]
    [GardalorSerializable]
    public class RunServerUpdateRequest : CommandRequest
    {
        public RunServerUpdateRequest(ServerUrls serverUrls, AuthInfo authInfo)
            : base(serverUrls, Guid.Empty, authInfo)
        {
        }
    }
}
