namespace Gardalor
{
    /// <summary>
    /// Single-method contract that executes one PlaybackCommand per call.
    /// </summary>
    public interface ICommandExecutor
    {
        void ExcecuteCommand(PlaybackCommand command);
    }
}
