/*
 * General Active Directory exception, with or without an inner cause. Its user-facing localized
 * message is simply the text passed to the constructor.
 */
using System;
using Gardalor.ActiveDirectory.Exceptions;

#pragma warning disable 1591
public class GenericActiveDirectoryException : Gardalor.ActiveDirectory.Exceptions.ActiveDirectoryException
{
    public GenericActiveDirectoryException(string message, Exception innerException)
        : base(message, innerException) { }

    public GenericActiveDirectoryException(string message) : base(message) { }

    public override string LocalizedMessage => Message;
}
#pragma warning restore 1591
