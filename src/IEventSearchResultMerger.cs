/*
 * Contract for combining two special-event or two unified-log search results into one, and for
 * filtering either kind of result by its matching search parameters.
 */
using Gardalor;
using Gardalor.Archiving;


public interface IEventSearchResultMerger
{
    FindSpecialEventsResult MergeSpecialEvents(
        FindSpecialEventsResult x,
        FindSpecialEventsResult y
    );
    FindUnifiedLogEventsResult MergeUnifiedLogEvents(
        FindUnifiedLogEventsResult x,
        FindUnifiedLogEventsResult y
    );

    FindSpecialEventsResult FilterSpecialEvents(
        FindSpecialEventsResult res,
        SpecialEventsSearchParams searchParams
    );
    FindUnifiedLogEventsResult FilterUnifiedLogEvents(
        FindUnifiedLogEventsResult res,
        UnifiedLogEventsSearchParams searchParams
    );
}
