/*
 * Merges and filters two kinds of event search results, special events and unified-log events.
 * Each kind has one overload that combines two results of the same type. It also has one that
 * filters a result by that kind's search parameters.
 */
using Gardalor.Archiving;

public interface IEventSearchResultsHandler
{
    FindSpecialEventsResult
    MergeResults
        (FindSpecialEventsResult findSpecialEventsResult, FindSpecialEventsResult findSpecialEventsResult1);

    FindUnifiedLogEventsResult MergeResults
        (FindUnifiedLogEventsResult findUnifiedLogEventsResult, FindUnifiedLogEventsResult findUnifiedLogEventsResult1);

    FindSpecialEventsResult FilterResults
        (FindSpecialEventsResult findSpecialEventsResult, SpecialEventsSearchParams specialEventsSearchParams);

    FindUnifiedLogEventsResult FilterResults
        (FindUnifiedLogEventsResult findUnifiedLogEventsResult, UnifiedLogEventsSearchParams specialEventsSearchParams);
}
