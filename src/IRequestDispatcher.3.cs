/*
 * Accepts FrameChunk data and tries to acquire a request Guid within an int timeout.
 */
using System;
using System.ServiceModel;

public interface IRequestDispatcher
{
    void HandleRequest( FrameChunk chunk );
    bool TryAcquire( Guid requestId, int timeout );
}
