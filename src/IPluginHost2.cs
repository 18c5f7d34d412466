/*
 * Plugin host service that opens plugin sessions and gives access to analytics and channel groups.
 */
using Gardalor;

public interface IPluginHost2 : IService
{
    PluginSession CreatePluginSession(AuthInfo authInfo, IPluginClientToolSet toolSet);
    IAnalyticsSource GetAnalytics();
    IChannelGroupInfo GetChannelGroups();
}
