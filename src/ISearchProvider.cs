/*
 * Service contract with one getter each for six search-related components.
 */
using Gardalor;

public interface ISearchProvider : IService
{
    IndexBuilder GetIndexBuilder();

    IFrameDataWriter GetFrameSearcher();

    IIndexSearcher GetIndexSearcher();

    IDistanceCalculator GetIndexStore();

    SearchCache GetSearchCache();

    ISimilarityFinder GetSimilarityFinder();
}
