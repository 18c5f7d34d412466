using Gardalor;
using System;
using System.Runtime.Serialization;

/// <summary>
/// Error on a single peer stream. It has the same constructor set as the other peer exceptions so
/// that callers can catch them separately.
/// </summary>
public class PeerStreamException : GardalorException
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PeerStreamException"/> class.
    /// </summary>
    public PeerStreamException()
        : base()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PeerStreamException"/> class.
    /// </summary>
    /// <param name="message">The message.</param>
    public PeerStreamException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PeerStreamException"/> class.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="innerException">The inner exception.</param>
    public PeerStreamException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PeerStreamException"/> class.
    /// </summary>
    /// <param name="info">The info.</param>
    /// <param name="context">The context.</param>
    protected PeerStreamException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
}
