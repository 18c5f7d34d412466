/*
 * Contract for reading a queue's change state, applying an integer limit to it, and resetting it.
 */
using Gardalor.Analysis;

public interface IArchiveQueueControl
{
    ChangeArchiveQueueState GetChangeQueueState();

    void ApplyLimit(int limit);

    void Reset();
}
