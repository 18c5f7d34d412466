using System;


/// <summary>
/// Общее исключение интерпритации
/// </summary>
public class CommandException : Exception
{
    /// <summary>
    /// Constructor
    /// </summary>
    public CommandException()
    {
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="message">Message</param>
    public CommandException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="message">Message</param>
    /// <param name="inner">Inner exception</param>
    public CommandException(string message, Exception inner)
        : base(message, inner)
    {
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="info">Serialization info</param>
    /// <param name="context">Streamimg context</param>
    protected CommandException(
        System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context)
        : base(info, context)
    {
    }

    /// <summary>
    /// Возвращает требуемое строковое представление объекта
    /// </summary>
    /// <returns>Строковое представление объекта</returns>
    public override string ToString()
    {
        // Returns only the message so the interpreter can write exceptions to the console without
        // a stack trace.
        return this.Message;
    }
}

/// <summary>
/// Исключение возникающие в случае неопознанного имени команды
/// </summary>
public class UnknownCommandException : CommandException
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="command">Команда имя которой неопознанно</param>
    public UnknownCommandException(ConsoleCommand command)
        : base(string.Format("Unknown command '{0}'.", command.Name))
    {
    }
}

/// <summary>
/// Исключение возникающие в случае неправильного кол-ва параметров команды
/// </summary>
public class WrongParameterCountException : CommandException
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="command">Команда с неправильным кол-вом параметров</param>
    /// <param name="expectedCount">Ожидаемое кол-во параметров</param>
    public WrongParameterCountException(ConsoleCommand command, int expectedCount)
        : base(string.Format(
        "Wrong number of parameters in command '{0}'. Expected: {1}, Received: {2}.",
        command.Name, expectedCount, command.Parameters.Length))
    {
    }
}
