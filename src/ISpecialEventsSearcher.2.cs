/*
 * Searches and merges two kinds of archive event results: special events and unified log events.
 * Each Search takes an existing result plus search parameters, and each MergeResults combines two
 * results of the same kind.
 */
using Gardalor.Archiving;

public interface ISpecialEventsSearcher
{
    FindSpecialEventsResult MergeResults(FindSpecialEventsResult first, FindSpecialEventsResult second);

    FindUnifiedLogEventsResult MergeResults(FindUnifiedLogEventsResult first, FindUnifiedLogEventsResult second);

    FindSpecialEventsResult Search(FindSpecialEventsResult result, SpecialEventsSearchParams searchParams);

    FindUnifiedLogEventsResult Search(FindUnifiedLogEventsResult result, UnifiedLogEventsSearchParams searchParams);
}
