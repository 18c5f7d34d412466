/*
 * Contract with one method that executes a given ClientCommand.
 */
#pragma warning disable 1591
#pragma warning disable 1591
public interface ICommandExecutor
{
    void ExcecuteCommand(ClientCommand command);
}
#pragma warning restore 1591
