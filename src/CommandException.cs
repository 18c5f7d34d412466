/*
 * Base exception for console command failures; ToString returns only the message, so the listener
 * prints it without a stack trace.
 */
using System;

public class CommandException : Exception
{
	public CommandException()
	{ }

	public CommandException(string message)
		: base(message)
	{ }

	public CommandException(string message, Exception innerException)
		: base(message, innerException)
	{ }

	protected CommandException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		: base(info, context)
	{ }

	public override string ToString()
	{
		return Message;
	}
}
