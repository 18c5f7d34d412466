/*
 * Service that asynchronously registers a bot, given by id, for an account with licence parameters
 * and returns a bot response.
 */
using Gardalor;
using Gardalor.MessengerBotIntegrationDTO;
using Gardalor.MessengerBotIntegration.DataTransferObject;
using System.Threading.Tasks;

public interface IBotServiceLicenser : IService
{
    Task<BotResponseBase> RegisterBotServiceAsync(AccountCredential account, string botId, BotServiceLicenceParameters licenceParameters);
}
