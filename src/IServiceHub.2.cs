/*
 * A service that hands out six other service interfaces through its getters.
 */
using Gardalor;

public interface IServiceHub : IService
{
    IPlanScheduler GetVideoAnalytics();
    IDetectionResultSink GetAlarmService();
    IScoreCalculator GetUserService();
    ITrackMatcher GetTrackMatcher();
    IIndexPatternResolver GetArchiveService();
    ISimilarityFinder GetSimilarityFinder();
}
