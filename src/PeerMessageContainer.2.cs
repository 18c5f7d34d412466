/*
 * Holds a single peer message, set once at construction and exposed read-only.
 */
using Gardalor.CloudIntegration.PeerToPeer;

public class PeerMessageContainer
{
    private readonly PeerMessageBase _message;

    public PeerMessageContainer(PeerMessageBase peerMessage)
    {
        _message = peerMessage;
    }

    public PeerMessageBase Message => _message;
}
