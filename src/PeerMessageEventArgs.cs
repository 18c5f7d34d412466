/*
 * Event data that carries one peer message, exposed read-only to handlers of events raised with
 * these arguments.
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

    public PeerMessageBase Message
    {
        get { return _message; }
    }
}
