/*
 * Reads the change-archive queue state, sets its limit and clears the queue.
 */
using Gardalor.Analysis;

public interface IChangeQueueController
{
    ChangeArchiveQueueState GetQueueState();

    void SetQueueLimit(int limit);

    void ClearQueue();
}
