/*
 * Asynchronous client for a messenger bot service. It covers validating account credentials,
 * reading licence parameters, unlinking accounts, and email and code confirmation. It also
 * registers, lists, updates, invites and deactivates bot users and assigns them channels. Every
 * call returns a task of a bot response; the two licence queries and the registered user list come
 * back in a typed response that carries a payload. Most calls take account credentials, and many
 * also take a system token; only the two confirmation-code calls take neither.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor.MessengerBotIntegration;
using Gardalor.MessengerBotIntegration.DataTransferObject;
using Gardalor.MessengerBotIntegration.Responses;
using Gardalor.MessengerBotIntegrationDTO;

public interface IMessengerBotService2 : Gardalor.IService
{
	Task<BotResponseBase> ValidateCredentials(AccountCredential credentials);
	Task<BotResponseBase> ValidateCredentialsForSystem(AccountCredential credentials, Guid systemToken);
	Task<BotServiceResponse<BotServiceLicenceParameters>> GetLicenceParameters(AccountCredential credentials, string key);
	/// <summary>
	/// Same licence query as the overload above, but scoped by a system token.
	/// </summary>
	Task<BotServiceResponse<BotServiceLicenceParameters>> GetLicenceParameters(AccountCredential credentials, string key, Guid systemToken);
	Task<BotResponseBase> UnlinkAccount(AccountCredential credentials, Guid systemToken);
	Task<BotResponseBase> SendEmailConfirmation(AccountCredential credentials, EmailParameters emailParameters);
	Task<BotResponseBase> VerifyConfirmationCode(string code, ConfirmationCodeType codeType);
	Task<BotResponseBase> SendConfirmationCode(string target, int option);
	Task<BotResponseBase> DeactivateUser(AccountCredential credentials, int userId);
	Task<BotResponseBase> RegisterUserAsync(AccountCredential credentials, Guid systemToken, Gardalor.Config.BotUser user);
	Task<BotServiceResponse<IEnumerable<Gardalor.Config.BotUser>>> GetRegisteredUsersAsync(AccountCredential credentials, Guid systemToken);
	Task<BotResponseBase> UpdateUserAsync(AccountCredential credentials, Guid systemToken, Gardalor.Config.BotUser user);
	Task<BotResponseBase> AssignUserChannel(AccountCredential credentials, Guid systemToken, Guid channelId);
	Task<BotResponseBase> SendInviteAsync(AccountCredential credentials, Guid systemToken, Gardalor.Config.BotUser user);
}
