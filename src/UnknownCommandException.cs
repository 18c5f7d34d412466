/// <summary>
/// Signals an unrecognized command; the dispatcher then tries the next executor.
/// </summary>
public class UnknownCommandException : CommandException
{
	public UnknownCommandException(ConsoleCommand command)
		: base($"Unknown command '{command.Name}'.")
	{

	}
}
