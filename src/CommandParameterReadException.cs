/// <summary>
/// Исключение возникающие при чтении команды (параметра команды) при её разборе
/// </summary>
public class CommandParameterReadException : CommandException
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="command">Команда параметр которой обрабатывался</param>
    /// <param name="parameterName">Имя параметра</param>
    public CommandParameterReadException(ConsoleCommand command, string parameterName)
        : base(string.Format("Failed to read parameter '{0}' of command '{1}'.", parameterName, command.Name))
    {
    }
}
