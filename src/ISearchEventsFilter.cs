/*
 * Combines and narrows archive event search results, with Merge and Filter overloads for both
 * special-event and unified-log result types.
 */
using Gardalor.Archiving;

public interface ISearchEventsFilter
{
    FindSpecialEventsResult Merge(FindSpecialEventsResult first, FindSpecialEventsResult second);

    FindUnifiedLogEventsResult Merge(FindUnifiedLogEventsResult first, FindUnifiedLogEventsResult second);

    FindSpecialEventsResult Filter(FindSpecialEventsResult result, SpecialEventsSearchParams searchParams);

    FindUnifiedLogEventsResult Filter(FindUnifiedLogEventsResult result, UnifiedLogEventsSearchParams searchParams);
}
