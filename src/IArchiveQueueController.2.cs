using Gardalor.Analysis;

public interface IArchiveQueueController {
    ChangeArchiveQueueState GetQueueState();

    /// <summary>
    /// Despite its name, parentTask is the int passed as the limit.
    /// </summary>
    void SetQueueLimit(int parentTask);

    void ClearQueue();
}
