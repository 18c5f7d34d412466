/// <summary>
/// Runs one ConsoleCommand through its single method, ExcecuteCommand.
/// </summary>
public interface ICommandExecutor
{
    void ExcecuteCommand(ConsoleCommand command);
}
