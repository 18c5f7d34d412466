using Gardalor.Archiving;

/// <summary>
/// Интерфейс для объекта, получающего результаты ответов от разных серверов и сортирующего их по дате и создающего единый список событий
/// </summary>
public interface ISearchResultMerger {
    /// <summary>
    /// Overloads for two result types; each merges two results into one.
    /// </summary>
    FindSpecialEventsResult Merge(FindSpecialEventsResult res1, FindSpecialEventsResult res2);
    FindUnifiedLogEventsResult Merge(FindUnifiedLogEventsResult res1, FindUnifiedLogEventsResult res2);

    /// <summary>
    /// Merging can go past the request, so the merged result is trimmed back to the original search
    /// parameters.
    /// </summary>
    FindSpecialEventsResult TrimToRequest(FindSpecialEventsResult aggregated, SpecialEventsSearchParams request);
    FindUnifiedLogEventsResult TrimToRequest(FindUnifiedLogEventsResult aggregated, UnifiedLogEventsSearchParams request);
}
