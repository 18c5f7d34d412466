/// <summary>
/// Reports two integer counts, one of received frames and one of processed frames.
/// </summary>
public interface IFrameCounters {
	int GetReceivedCount();
	int GetProcessedCount();
}
