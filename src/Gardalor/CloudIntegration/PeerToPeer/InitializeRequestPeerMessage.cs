/*
 * Peer message that carries a PeerRequestData alongside the base channel and request ids.
 * PeerRequestData is the type PeerHttpRequest reads its method, URL, headers, cookies and
 * endpoints from.
 */
using System;

namespace Gardalor.CloudIntegration.PeerToPeer
{
    [GardalorSerializable]
    [Serializable]
    public class InitializeRequestPeerMessage : PeerMessageBase
    {
        private readonly PeerRequestData _peerRequestData;
        
        public InitializeRequestPeerMessage(int channelId, Guid requestId, PeerRequestData peerRequestData): base(channelId, requestId)
        {
            _peerRequestData = peerRequestData;
        }
        
        public PeerRequestData PeerRequestData
        {
            get
            {
                return _peerRequestData;
            }
        }
    }
}
