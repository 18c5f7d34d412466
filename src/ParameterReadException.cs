/// <summary>
/// Thrown when a command parameter cannot be read, naming both.
/// </summary>
public class ParameterReadException : CommandException
{
	public ParameterReadException(ConsoleCommand command, string parameterName)
		: base($"Failed to read parameter '{parameterName}' of command '{command.Name}'.")
	{

	}
}
