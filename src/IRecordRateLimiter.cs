using Gardalor.Analysis;

/// <summary>
/// Defines an archive queue rate limiter with state, length setting and reset.
/// </summary>
public interface IRecordRateLimiter
{
    ChangeArchiveQueueState GetQueueState();

    void SetQueueLength(int length);

    void ResetQueue();
}
