/*
 * A GardalorException subtype offering the standard constructors, with the protected one restoring
 * the exception from SerializationInfo during deserialization.
 */
using System;
using System.Runtime.Serialization;
using Gardalor;

public class GardalorProcessingException : GardalorException
{
    public GardalorProcessingException()
    {
    }

    public GardalorProcessingException(string message)
        : base(message)
    {
    }

    public GardalorProcessingException(string message, Exception inner)
        : base(message, inner)
    {
    }

    protected GardalorProcessingException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
}
