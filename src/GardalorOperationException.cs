/*
 * A GardalorException subtype with the usual exception constructors, including the protected one
 * used when the exception is deserialized from SerializationInfo.
 */
using System;
using System.Runtime.Serialization;
using Gardalor;

public class GardalorOperationException : GardalorException
{
    public GardalorOperationException()
    {
    }

    public GardalorOperationException(string message)
        : base(message)
    {
    }

    public GardalorOperationException(string message, Exception inner)
        : base(message, inner)
    {
    }

    protected GardalorOperationException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
}
