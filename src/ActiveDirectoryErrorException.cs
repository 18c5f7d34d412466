/*
 * Exception type for Active Directory errors that forwards a message, with or without an inner
 * exception, to ActiveDirectoryException.
 */
using System;
using Gardalor.ActiveDirectory.Exceptions;

public class ActiveDirectoryErrorException : ActiveDirectoryException
{
    public ActiveDirectoryErrorException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    public ActiveDirectoryErrorException(string message)
        : base(message)
    {
    }
}
