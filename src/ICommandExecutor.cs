/// <summary>
/// Declares a single operation that runs a given ConsoleCommand.
/// </summary>
public interface ICommandExecutor
{
	void ExcecuteCommand( ConsoleCommand command );
}
