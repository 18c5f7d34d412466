/// <summary>
/// Exception whose message names the command, the expected parameter count and the count actually
/// found in its Parameters.
/// </summary>
public class CommandParameterCountException : ConsoleException
{
    public CommandParameterCountException(ConsoleCommand command, int expectedCount)
        : base(string.Format("Wrong number of parameters in command '{0}'. Expected: {1}, Received: {2}.", command.Name, expectedCount, command.Parameters.Length))
    {
    }
}
