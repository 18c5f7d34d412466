/*
 * Service that returns an ICrossCameraTracker client, an IFrameSink and an IChannelGroupInfo.
 */
using Gardalor;

public interface IPluginHost : IService
{
	ICrossCameraTracker CreatePluginClient(AuthInfo authInfo, IPluginClientToolSet toolSet);
	IFrameSink GetPluginInfo();
	IChannelGroupInfo GetPluginSettings();
}
