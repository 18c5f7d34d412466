/*
 * Service that asynchronously fetches STUN server information wrapped in a cloud response.
 */
using System.Threading.Tasks;
using Gardalor;
using Gardalor.CloudIntegration;
using Gardalor.CloudIntegration.DataTransferObjects;

public interface IStunServerInfoService : IService
{
    Task<CloudResponse<StunServerInformation>> GetStunServerInfoAsync();
}
