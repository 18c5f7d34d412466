/*
 * Combines or narrows event search results. Each Merge overload joins two results of the same
 * kind, special events or unified log events. The matching Filter overload trims a result by that
 * kind's search parameters.
 */
using Gardalor.Archiving;

public interface IEventResultMerger
{
	FindSpecialEventsResult Merge(FindSpecialEventsResult first, FindSpecialEventsResult second);

	FindUnifiedLogEventsResult Merge(FindUnifiedLogEventsResult first, FindUnifiedLogEventsResult second);

	FindSpecialEventsResult Filter(FindSpecialEventsResult result, SpecialEventsSearchParams searchParams);

	FindUnifiedLogEventsResult Filter(FindUnifiedLogEventsResult result, UnifiedLogEventsSearchParams searchParams);
}
