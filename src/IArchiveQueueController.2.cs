/*
 * Controls an archive queue: reads its state, sets a limit, and clears it.
 */
using Gardalor.Analysis;

public interface IArchiveQueueController {
    ChangeArchiveQueueState GetQueueState();

    void SetQueueLimit(int limit);

    void ClearQueue();
}
