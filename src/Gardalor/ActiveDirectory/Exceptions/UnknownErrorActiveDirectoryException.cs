/*
 * Wraps an Active Directory failure that matches no specific case. It keeps the cause as its inner
 * exception and gives the user the localized unknown-error text.
 */
using Localization;
using System;

namespace Gardalor.ActiveDirectory.Exceptions
{
    /// <summary>
    /// Unknown Active Directory error
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class UnknownErrorActiveDirectoryException : ActiveDirectoryException
    {
        public override string LocalizedMessage =>
            Strings.Configurator.ActiveDirectory.SelectDomainUserWindow.FailedToLoadAdUsersUnknownError;

        public UnknownErrorActiveDirectoryException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
