/*
 * Accepts video chunks and reports whether a chunk exists for a channel id and index.
 */
using System;

public interface IChunkReceiver
{
    void WriteChunk(VideoChunk chunk);

    bool IsChunkAvailable(Guid channelId, int index);
}
