using System;

using Gardalor.ActiveDirectory.Exceptions;

/// <summary>
/// Исключение Active Directory.
/// </summary>
public class LocalizedActiveDirectoryException : ActiveDirectoryException
{
    /// <summary>
    /// Initializes a new instance of the <see cref="LocalizedActiveDirectoryException"/> class.
    /// </summary>
    /// <param name="message">The error message that explains the reason for the exception.</param>
    /// <param name="inner">The inner exception.</param>
    public LocalizedActiveDirectoryException( string message, Exception inner ) : base( message, inner ) { }

    /// <summary>
    /// The error message that explains the reason for the exception.
    /// </summary>
    /// <param name="message">The error message that explains the reason for the exception.</param>
    public LocalizedActiveDirectoryException( string message ) : base( message ) { }
}
