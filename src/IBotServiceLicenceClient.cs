/*
 * Service contract that requests a messenger bot licence for an account and install id,
 * asynchronously returning a status holder.
 */
using System.Threading.Tasks;

using Gardalor;
using Gardalor.MessengerBotIntegrationDTO;
using Gardalor.MessengerBotIntegration.DataTransferObject;

public interface IBotServiceLicenceClient : IService
{
	Task<ResultStatusHolder> RequestBotLicenceAsync(AccountCredential credentials, string installId, BotServiceLicenceParameters botServiceLicenceParameters);
}
