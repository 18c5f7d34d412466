/// <summary>
/// Accepts a CommandRequest to run and returns nothing to the caller.
/// </summary>
public interface ICommandExecutor
{
    void ExcecuteCommand(CommandRequest command);
}
