/*
 * Queues audio chunks for work and checks for pending work by channel id and work id.
 */
using System;

public interface IWorkItemHandler
{
    void EnqueueWork(AudioChunk chunk);
    Boolean IsWorkPending(Guid channelId, Int32 workId);
}
