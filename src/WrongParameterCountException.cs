/// <summary>
/// Reports expected versus received parameter counts, e.g. "Expected: 2, Received: 1."
/// </summary>
public class WrongParameterCountException : CommandException
{
	public WrongParameterCountException(ConsoleCommand command, int parametersCount)
		: base($"Wrong number of parameters in command '{command.Name}'. Expected: {parametersCount}, Received: {command.Parameters.Length}.")
	{

	}
}
