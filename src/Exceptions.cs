/*
 * Exception types for the console. ConsoleException is the base that the listener catches and
 * prints, and its ToString returns only the message. UnknownCommandException is how an executor
 * declines a command. ParameterReadException names the command and the argument that could not be
 * read.
 */
using System;
using System.Runtime.Serialization;

public class ParameterReadException : ConsoleException
{
    public ParameterReadException(ConsoleCommand command, string parameterName) :
        base(string.Concat("Failed to read parameter '", parameterName, "' of command '", command.Name, "'."))
    {
    }
}

public class ConsoleException : Exception
{
    public ConsoleException()
    {
    }

    public ConsoleException(string message) :
        base(message)
    {
    }

    public ConsoleException(string message, Exception inner) :
        base(message, inner)
    {
    }

    protected ConsoleException(SerializationInfo info, StreamingContext context) :
        base(info, context)
    {
    }

    public override string ToString()
    {
        return Message;
    }
}

/// <summary>
/// When an executor throws this, the dispatcher moves on to the next executor. When the dispatcher
/// itself throws it, no executor accepted the command.
/// </summary>
public class UnknownCommandException : ConsoleException
{
    public UnknownCommandException(ConsoleCommand command) :
        base(string.Concat("Unknown command '", command.Name, "'."))
    {
    }
}
