using System.Threading.Tasks;
using Gardalor;
using Gardalor.CloudIntegration;
using Gardalor.CloudIntegration.DataTransferObjects;
using Newtonsoft.Json;

// ReSharper disable once CheckNamespace
// ReSharper disable once InconsistentNaming
public interface IStunServerClient : IService
{
	/// <summary>
	/// The result is wrapped in CloudResponse, so callers unwrap it before reading the STUN
	/// information.
	/// </summary>
	Task<CloudResponse<StunServerInformation>> GetStunServerInformationAsync();
}
