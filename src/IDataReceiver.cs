/*
 * Accepts frame chunks and answers whether a count can be acquired for an id.
 */
using System;

public interface IDataReceiver
{
    void ProcessItem(FrameChunk chunk);

    bool TryAcquire(Guid id, int count);
}
