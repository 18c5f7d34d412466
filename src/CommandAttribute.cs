/*
 * Attribute that tags a class with one CommandType; it is not inherited by derived classes, and
 * Command stays writable after construction.
 */
using System;
using Gardalor.ClientServer.WebSockets;

[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class CommandAttribute : Attribute
{
    private CommandType _command;

    public CommandAttribute(CommandType command)
    {
        Command = command;
    }

    public CommandType Command
    {
        get { return _command; }
        set { _command = value; }
    }
}
