/// <summary>
/// Executes a system command through its one method, ExcecuteCommand.
/// </summary>
public interface ISystemCommandExecutor
{
    void ExcecuteCommand(ISystemCommand command);
}
