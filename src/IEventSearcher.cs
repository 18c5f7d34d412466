/*
 * Combines and narrows event search results. Merge joins two results and Filter applies search
 * parameters, and both are overloaded for unified log events and for special events.
 */
using Gardalor.Archiving;

public interface IEventSearcher
{
    FindUnifiedLogEventsResult Merge(
        FindUnifiedLogEventsResult first, FindUnifiedLogEventsResult second);

    FindSpecialEventsResult Merge(FindSpecialEventsResult first,
        FindSpecialEventsResult second);

    FindUnifiedLogEventsResult Filter(
        FindUnifiedLogEventsResult result, UnifiedLogEventsSearchParams searchParams);

    FindSpecialEventsResult Filter(FindSpecialEventsResult result,
        SpecialEventsSearchParams searchParams);
}
