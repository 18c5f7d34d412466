/*
 * Service with six getters, each returning a different collaborator interface; rely on the return
 * types, not the method names, for what each yields.
 */
using Gardalor;

public interface IMonitoringInfoProvider : IService
{
    IPlanSchedule GetRecorderInfo();
    IRegionMaskProcessor GetStreamInfo();
    ITrackingStateProvider GetPlaybackState();
    ISimilarityMatcher GetLayoutInfo();
    IIndexPatternResolver GetZoneInfo();
    ISimilarObjectFinder GetCapabilities();
}
