using System;
using System.Runtime.Serialization;
using Gardalor;

/// <summary>
/// Ошибки в работе с Active Directory
/// </summary>
public class ActiveDirectoryException : GardalorException
{
    /// <summary>
    /// Конструктор
    /// </summary>
    public ActiveDirectoryException()
    {
    }

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="message">Error message</param>
    public ActiveDirectoryException(string message) : base(message)
    {
    }

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="message">Error message</param>
    /// <param name="inner">Inner exception</param>
    public ActiveDirectoryException(string message, Exception inner) : base(message, inner)
    {
    }

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="info">Serialization info</param>
    /// <param name="context">Streamimg context</param>
    protected ActiveDirectoryException(
        SerializationInfo info,
        StreamingContext context) : base(info, context)
    {
    }
}
