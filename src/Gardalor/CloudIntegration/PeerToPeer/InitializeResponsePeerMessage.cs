/*
 * Peer message that carries a PeerResponseData alongside the base channel and request ids.
 * PeerResponseData is the type PeerHttpResponse fills with status code, headers, content type and
 * length.
 */
using System;

namespace Gardalor.CloudIntegration.PeerToPeer
{
    [GardalorSerializable]
    [Serializable]
    class InitializeResponsePeerMessage : PeerMessageBase
    {
        private readonly PeerResponseData _peerResponseData;

        public InitializeResponsePeerMessage(int channelId, Guid requestId, PeerResponseData peerResponseData): base(channelId, requestId)
        {
            _peerResponseData = peerResponseData;
        }

        public PeerResponseData PeerResponseData
        {
            get
            {
                return _peerResponseData;
            }
        }
    }
}
