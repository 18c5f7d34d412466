/*
 * Push-file request for server update packets that adds no data of its own.
 * CreateNewInstanceInternal returns a new instance with the same server URLs and authentication
 * info as this one.
 */
using System;
using Gardalor.ClientServer;

namespace Gardalor.ServerUpdate.Requests
{
    [Serializable]
    [GardalorSerializable]
    public class PushServerUpdatePacketRequest : PushFileRequest
    {
        public PushServerUpdatePacketRequest(ServerUrls serverUrls, AuthInfo authInfo)
            : base(serverUrls, authInfo)
        {
        }

        protected override PushFileRequest CreateNewInstanceInternal()
        {
            return new PushServerUpdatePacketRequest(ServerUrls, AuthInfo);
        }
    }
}
