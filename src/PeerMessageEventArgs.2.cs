/*
 * Event data carrying one peer message, set at construction and exposed read-only.
 */
using System;
using Gardalor.CloudIntegration.PeerToPeer;

public class PeerMessageEventArgs : EventArgs
{
    private readonly PeerMessageBase _message;

    public PeerMessageEventArgs(PeerMessageBase peerMessage)
    {
        _message = peerMessage;
    }

    public PeerMessageBase Message => _message;
}
