using Gardalor.Analysis;

public interface IChangeArchiveQueue
{
    ChangeArchiveQueueState GetQueueState();
    void SetQueueLimit(int limit);
    void Reset();
}
