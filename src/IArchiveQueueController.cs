/*
 * Reads the archive queue state, sets a limit on the queue and empties it.
 */
using Gardalor.Analysis;

public interface IArchiveQueueController
{
	ChangeArchiveQueueState GetQueueState();
	void SetQueueLimit(int limit);
	void ClearQueue();
}
