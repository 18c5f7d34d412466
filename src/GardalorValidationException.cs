/*
 * A GardalorException subtype that provides the standard exception constructors, its protected one
 * serving deserialization from SerializationInfo and a StreamingContext.
 */
using System;
using System.Runtime.Serialization;
using Gardalor;

public class GardalorValidationException : GardalorException
{
    public GardalorValidationException()
    {
    }

    public GardalorValidationException(string message)
        : base(message)
    {
    }

    public GardalorValidationException(string message, Exception inner)
        : base(message, inner)
    {
    }

    protected GardalorValidationException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
}
