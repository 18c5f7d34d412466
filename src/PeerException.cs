using Gardalor;
using System;
using System.Runtime.Serialization;

/// <summary>
/// Generic peer-link error. It keeps the standard four exception constructors, including the
/// protected one that serialization uses to rebuild the exception.
/// </summary>
public class PeerException : GardalorException
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PeerException"/> class.
    /// </summary>
    public PeerException()
        : base()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PeerException"/> class.
    /// </summary>
    /// <param name="message">The message.</param>
    public PeerException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PeerException"/> class.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="innerException">The inner exception.</param>
    public PeerException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PeerException"/> class.
    /// </summary>
    /// <param name="info">The info.</param>
    /// <param name="context">The context.</param>
    protected PeerException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
}
