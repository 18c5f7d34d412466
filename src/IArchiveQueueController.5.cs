/*
 * Reports the state of the archive queue, sets its integer limit and processes it.
 */
using Gardalor.Analysis;

public interface IArchiveQueueController
{
    ChangeArchiveQueueState GetQueueState();

    void SetQueueLimit(int limit);

    void ProcessQueue();
}
