using Gardalor;
using System;
using System.Runtime.Serialization;

/// <summary>
/// Error in cloud-side logic, as opposed to transport or stream failures. It keeps the standard
/// constructors so it can be serialized and rebuilt.
/// </summary>
public class CloudLogicException : GardalorException
{
    /// <summary>
    /// Initializes a new instance of the <see cref="CloudLogicException"/> class.
    /// </summary>
    public CloudLogicException()
        : base()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CloudLogicException"/> class.
    /// </summary>
    /// <param name="message">The message.</param>
    public CloudLogicException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CloudLogicException"/> class.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="innerException">The inner exception.</param>
    public CloudLogicException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CloudLogicException"/> class.
    /// </summary>
    /// <param name="info">The info.</param>
    /// <param name="context">The context.</param>
    protected CloudLogicException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
}
