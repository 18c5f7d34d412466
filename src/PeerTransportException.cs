using Gardalor;
using System;
using System.Runtime.Serialization;

/// <summary>
/// Error raised when moving peer messages fails. The protected constructor lets the exception be
/// deserialized across a boundary.
/// </summary>
public class PeerTransportException : GardalorException
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PeerTransportException"/> class.
    /// </summary>
    public PeerTransportException()
        : base()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PeerTransportException"/> class.
    /// </summary>
    /// <param name="message">The message.</param>
    public PeerTransportException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PeerTransportException"/> class.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="innerException">The inner exception.</param>
    public PeerTransportException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PeerTransportException"/> class.
    /// </summary>
    /// <param name="info">The info.</param>
    /// <param name="context">The context.</param>
    protected PeerTransportException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
}
