/*
 * Reads queue state, sets a maximum queue length, and clears the archive queue.
 */
using Gardalor.Analysis;

public interface IArchiveQueueController
{
    ChangeArchiveQueueState GetQueueState();
    void SetMaxQueueLength(int queueLength);
    void ClearQueue();
}
