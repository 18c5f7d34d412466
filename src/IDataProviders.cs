/*
 * A service that hands out six provider interfaces, one per getter, each with a different return
 * type.
 */
using Gardalor;

public interface IDataProviders : IService
{
    IPlanScheduler GetChannelProvider();
    IBlockDecoder GetUserStore();
    IObjectIndexSearch GetEventLog();
    ISimilarityComparer GetMediaCache();
    IPatternIndexer GetDiagnostics();
    ISimilarObjectFinder GetSimilarObjectFinder();
}
