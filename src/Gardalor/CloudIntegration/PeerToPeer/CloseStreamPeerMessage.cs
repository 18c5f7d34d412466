/*
 * Peer message with no data of its own beyond the channel, request and message ids of its base.
 */
using System;

namespace Gardalor.CloudIntegration.PeerToPeer
{
    [GardalorSerializable]
    [Serializable]
    class CloseStreamPeerMessage : PeerMessageBase
    {
        public CloseStreamPeerMessage(int channelId, Guid requestId): base(channelId, requestId)
        {
        }
    }
}
