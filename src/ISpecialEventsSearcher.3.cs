/*
 * Combines and narrows event search results. For both special-event and unified-log results,
 * MergeResults joins two results of the same kind. SearchWithin filters an existing result with
 * search parameters.
 */
using Gardalor.Archiving;

public interface ISpecialEventsSearcher
{
    FindSpecialEventsResult MergeResults(FindSpecialEventsResult first, FindSpecialEventsResult second);

    FindUnifiedLogEventsResult MergeResults(FindUnifiedLogEventsResult first, FindUnifiedLogEventsResult second);

    FindSpecialEventsResult SearchWithin(FindSpecialEventsResult result, SpecialEventsSearchParams searchParams);

    FindUnifiedLogEventsResult SearchWithin(FindUnifiedLogEventsResult result, UnifiedLogEventsSearchParams searchParams);
}
