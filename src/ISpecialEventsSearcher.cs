/*
 * Declares event filtering and searching, each overloaded for special events and unified log
 * events. FilterEvents takes two results and returns one, and SearchEvents applies search
 * parameters to a single result.
 */
using Gardalor.Archiving;

public interface ISpecialEventsSearcher
{
	FindSpecialEventsResult FilterEvents( FindSpecialEventsResult res1, FindSpecialEventsResult res2 );
	FindUnifiedLogEventsResult FilterEvents( FindUnifiedLogEventsResult res1, FindUnifiedLogEventsResult res2 );

	FindSpecialEventsResult SearchEvents( FindSpecialEventsResult res, SpecialEventsSearchParams parameters );
	FindUnifiedLogEventsResult SearchEvents( FindUnifiedLogEventsResult res,
		UnifiedLogEventsSearchParams parameters );
}
