/*
 * Contract for a queue that reports its state, accepts an integer limit and can be flushed.
 */
using Gardalor.Analysis;

public interface IArchiveChangeQueue {
	ChangeArchiveQueueState GetState();
	void SetLimit(int limit);
	void Flush();
}
