/*
 * Purpose of a confirmation code: registration or password reset.
 */
using System.Diagnostics.CodeAnalysis;

namespace Gardalor.MessengerBotIntegration
{
    public enum ConfirmationCodeType
    {
        Registration,
        PasswordReset
    }
}
