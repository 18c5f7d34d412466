/*
 * A GardalorException subtype with the usual constructors, including a protected one that rebuilds
 * the exception from SerializationInfo when deserialized.
 */
using System;
using System.Runtime.Serialization;
using Gardalor;

public class GardalorStateException : GardalorException
{
    public GardalorStateException()
    {
    }

    public GardalorStateException(string message)
        : base(message)
    {
    }

    public GardalorStateException(string message, Exception inner)
        : base(message, inner)
    {
    }

    protected GardalorStateException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
}
