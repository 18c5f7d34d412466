/*
 * Service that asynchronously requests a bot licence using account credentials, a bot id and
 * licence parameters.
 */
using System.Threading.Tasks;
using Gardalor.MessengerBotIntegration.DataTransferObject;
using Gardalor.MessengerBotIntegrationDTO;

public interface IBotLicenseService : Gardalor.IService {
    Task<_DpjAGVToicC2VY8O3XeO3rxso9m> RequestLicenseAsync(AccountCredential credential, string botId, BotServiceLicenceParameters licenceParameters);
}
