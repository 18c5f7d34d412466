/*
 * Signals that Active Directory rejected the supplied credentials. The cause is kept as the inner
 * exception, and the user sees the localized wrong-credentials text.
 */
using System;
using Localization;

namespace Gardalor.ActiveDirectory.Exceptions
{
    /// <summary>
    /// Неверные учетные данные
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class WrongCredentialsActiveDirectoryException : ActiveDirectoryException
    {
        public WrongCredentialsActiveDirectoryException(string message, Exception innerException)
            : base(message, innerException) { }

        public override string LocalizedMessage => Strings.Configurator.ActiveDirectory.SelectDomainUserWindow.FailedToLoadAdUsersWrongCredentials;
    }
}
