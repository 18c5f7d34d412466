/*
 * Holds one peer message behind a read-only property so it can be passed around as a single
 * object.
 */
using Gardalor.CloudIntegration.PeerToPeer;

public class PeerMessageContainer
{
    private readonly PeerMessageBase _message;

    public PeerMessageContainer(PeerMessageBase peerMessage)
    {
        _message = peerMessage;
    }

    public PeerMessageBase Message
    {
        get { return _message; }
    }
}
