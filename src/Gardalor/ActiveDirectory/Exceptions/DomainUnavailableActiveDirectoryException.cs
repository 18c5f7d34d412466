/*
 * Raised when the domain for an Active Directory operation cannot be reached. It keeps the
 * original error as its inner exception and shows the user the localized server-unavailable text.
 */
using Localization;
using System;

namespace Gardalor.ActiveDirectory.Exceptions
{
    /// <summary>
    /// Domain for the operation was unavailable
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class DomainUnavailableActiveDirectoryException : ActiveDirectoryException
    {
        public DomainUnavailableActiveDirectoryException(string message, Exception innerException)
            : base(message, innerException) { }

        public override string LocalizedMessage => Strings.Configurator.ActiveDirectory.SelectDomainUserWindow.FailedToLoadAdUsersServerUnavailable;
    }
}
