/// <summary>
/// Builds an update-check result from an endpoint and four strings.
/// </summary>
public interface IRequestBuilderService : Gardalor.IService
{
	UpdateCheckResult CreateApiRequest(EndpointSettings endpoint, string first, string second, string third, string fourth);
}
