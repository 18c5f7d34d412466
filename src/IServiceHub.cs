/*
 * Exposes six getters, each returning one service interface from the hub.
 */
using Gardalor;

public interface IServiceHub : IService
{
    IPlanScheduler GetArchiveService();

    IMotionMaskWriter GetCameraService();

    IFrameScaler GetScalerService();

    ISimilarityCalculator GetMotionService();

    IPatternMatcher GetSearchService();

    ISimilarObjectFinder GetSimilarObjectFinder();
}
