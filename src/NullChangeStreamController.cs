/*
 * Always reports that no change is needed and ignores both requests, so an archive keeps its
 * starting queue.
 */
using Gardalor.Analysis;

internal class NullChangeStreamController : IArchiveQueueController
{
	public ChangeArchiveQueueState GetQueueState()
	{
		return ChangeArchiveQueueState.NoNeedToChange;
	}

	public void SetQueueLimit(int durationMs)
	{
	}

	public void AskForChangeArchiveToAlternative()
	{
	}
}
