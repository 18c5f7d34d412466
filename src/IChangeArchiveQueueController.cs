/*
 * Reads the state of a change-archive queue, sets its capacity and flushes it.
 */
using Gardalor.Analysis;

public interface IChangeArchiveQueueController
{
    ChangeArchiveQueueState GetQueueState();

    void SetCapacity(int capacity);

    void Flush();
}
