using System.Threading.Tasks;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;

/// <summary>
/// Finds the video analytics server of a camera and checks access to analytics: through the cloud
/// balancer with a licence, through the servers' own config without one.
/// </summary>
public interface IVideoAnalyticsService : IService
{
	Task<ServerUrls> GetVideoAnalyticsServerUrlsAsync(SecChannel secChannel, AuthInfo authInfo);

	Task<bool> CheckAccessAsync(CameraAnalyticsSettings settings, AuthInfo authInfo);
}
