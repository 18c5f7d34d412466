/*
 * Wraps one peer close status code as a value that can't change after construction, with
 * NormalClosure used when no code is given.
 */
using Gardalor.CloudIntegration.PeerToPeer;

public class CloseStatusHolder
{
    private readonly PeerCloseStatusCode _closeStatusCode;

    public CloseStatusHolder()
    {
        _closeStatusCode = PeerCloseStatusCode.NormalClosure;
    }

    public CloseStatusHolder(PeerCloseStatusCode peerCloseStatusCode)
    {
        _closeStatusCode = peerCloseStatusCode;
    }

    public PeerCloseStatusCode CloseStatusCode
    {
        get { return _closeStatusCode; }
    }
}
