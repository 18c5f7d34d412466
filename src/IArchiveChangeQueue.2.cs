/*
 * Queue contract exposing its ChangeArchiveQueueState, a settable int concurrency level, and an
 * explicit ProcessQueue call.
 */
using Gardalor.Analysis;

public interface IArchiveChangeQueue
{
    ChangeArchiveQueueState GetQueueState();
    void SetConcurrency(int concurrency);
    void ProcessQueue();
}
