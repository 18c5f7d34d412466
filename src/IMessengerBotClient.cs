/*
 * Asynchronous client service for a messenger bot backend. It covers account, system, license and
 * user queries, email and confirmation-code messaging, and user registration, update, linking and
 * invites. Every method returns a Task. Most calls take an AccountCredential, and many also take a
 * Guid system token.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Config;
using Gardalor.MessengerBotIntegration;
using Gardalor.MessengerBotIntegration.DataTransferObject;
using Gardalor.MessengerBotIntegration.Responses;
using Gardalor.MessengerBotIntegrationDTO;
using BotResult = BotResponseBase;

public interface IMessengerBotClient : IService
{
    Task<BotResult> GetAccountInfo(AccountCredential credentials);
    Task<BotResult> GetSystemInfo(AccountCredential credentials, Guid systemToken);
    /// <summary>
    /// The license queries and the registered-user listing are the only calls that return typed
    /// BotServiceResponse payloads instead of BotResult.
    /// </summary>
    Task<BotServiceResponse<BotServiceLicenceParameters>> GetLicenseParameters(AccountCredential credentials, string licenseKey);
    /// <summary>
    /// This is the same license query with an added system token.
    /// </summary>
    Task<BotServiceResponse<BotServiceLicenceParameters>> GetLicenseParameters(AccountCredential credentials, string licenseKey, Guid systemToken);
    Task<BotResult> GetUserStatus(AccountCredential credentials, Guid userId);
    Task<BotResult> SendEmailNotification(AccountCredential credentials, EmailParameters emailParameters);
    /// <summary>
    /// These two are the only calls without credentials. They address a recipient string, and
    /// verification checks an integer code.
    /// </summary>
    Task<BotResult> SendConfirmationCode(string recipient, ConfirmationCodeType codeType);
    Task<BotResult> VerifyConfirmationCode(string recipient, int code);
    Task<BotResult> GetUserCount(AccountCredential credentials, int limit);
    Task<BotResult> RegisterUserAsync(AccountCredential credentials, Guid systemToken, BotUser user);
    Task<BotServiceResponse<IEnumerable<BotUser>>> GetRegisteredUsersAsync(AccountCredential credentials, Guid systemToken);
    Task<BotResult> UpdateUserAsync(AccountCredential credentials, Guid systemToken, BotUser user);
    Task<BotResult> LinkUserToSystem(AccountCredential credentials, Guid systemToken, Guid userId);
    Task<BotResult> SendInviteAsync(AccountCredential credentials, Guid systemToken, BotUser user);
}
