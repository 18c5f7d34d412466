/*
 * Peer message that carries a raw byte payload for a channel and request. The array is kept as
 * given, so later changes the caller makes to it show through Payload.
 */
using System;

namespace Gardalor.CloudIntegration.PeerToPeer
{
    [GardalorSerializable]
    [Serializable]
    class PayloadPeerMessage : PeerMessageBase
    {
        private readonly byte[] _payload;

        public PayloadPeerMessage(int channelId, Guid requestId, byte[] payload): base(channelId, requestId)
        {
            _payload = payload;
        }

        public byte[] Payload
        {
            get
            {
                return _payload;
            }
        }
    }
}
