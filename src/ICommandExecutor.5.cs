/// <summary>
/// Single-method contract that executes an ExecutorCommand and returns nothing.
/// </summary>
public interface ICommandExecutor
{
    void ExcecuteCommand(ExecutorCommand command);
}
