/*
 * Asynchronous service contract for a messenger bot backend. It covers account lookup, licence
 * parameters and assignment, account unlinking, e-mail sending, confirmation codes and bot user
 * management. Most calls take AccountCredential, and many also take a systemToken Guid. Each call
 * returns a Task of ResultStatusHolder or BotServiceResponse.
 */
using System;
using System.Threading.Tasks;

using Gardalor.Config;
using Gardalor.MessengerBotIntegration;
using Gardalor.MessengerBotIntegration.DataTransferObject;
using Gardalor.MessengerBotIntegration.Responses;
using Gardalor.MessengerBotIntegrationDTO;

namespace Gardalor
{
    public interface IMessengerBotClient : Gardalor.IService
    {
        Task<ResultStatusHolder> GetAccountInfo(AccountCredential credentials);

        Task<ResultStatusHolder> GetAccountInfoById(AccountCredential credentials, Guid accountId);

        /// <summary>
        /// Two overloads; the second one adds a systemToken.
        /// </summary>
        Task<BotServiceResponse<BotServiceLicenceParameters>> GetLicenseParameters(
            AccountCredential credentials, string licenseKey);

        Task<BotServiceResponse<BotServiceLicenceParameters>> GetLicenseParameters(AccountCredential credentials, string licenseKey, Guid systemToken);

        Task<ResultStatusHolder> UnlinkAccount(AccountCredential credentials, Guid systemToken);

        Task<ResultStatusHolder> SendEmail(
            AccountCredential credentials, EmailParameters parameters);

        /// <summary>
        /// The confirmation code calls take only an address, not credentials. A code is sent by
        /// type and verified as an int.
        /// </summary>
        Task<ResultStatusHolder> SendConfirmationCode(string address,
            ConfirmationCodeType codeType);

        Task<ResultStatusHolder> VerifyConfirmationCode(string address,
            int code);

        Task<ResultStatusHolder> AssignLicense(AccountCredential credentials, int licenseCount);

        /// <summary>
        /// Registering, updating, inviting and listing users are scoped by systemToken. RemoveUser
        /// identifies the user by Guid rather than by BotUser.
        /// </summary>
        Task<ResultStatusHolder> RegisterUserAsync(AccountCredential credentials, Guid systemToken,
            BotUser user);

        /// <summary>
        /// Returns the users wrapped in BotServiceResponse rather than ResultStatusHolder.
        /// </summary>
        Task<BotServiceResponse<System.Collections.Generic.IEnumerable<BotUser>>> GetRegisteredUsersAsync(
            AccountCredential credentials, Guid systemToken);

        Task<ResultStatusHolder> UpdateUserAsync(AccountCredential credentials, Guid systemToken,
            BotUser user);

        Task<ResultStatusHolder> RemoveUser(AccountCredential credentials, Guid systemToken, Guid userId);

        Task<ResultStatusHolder> SendInviteAsync(AccountCredential credentials, Guid systemToken,
            BotUser user);
    }
}
