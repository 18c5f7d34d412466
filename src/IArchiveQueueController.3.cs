/*
 * Controls an archive queue: read its state, set a limit, or clear it.
 */
using Gardalor.Analysis;

public interface IArchiveQueueController
{
    ChangeArchiveQueueState GetQueueState();

    void SetQueueLimit(int limit);

    void ClearQueue();
}
