/*
 * Merges and filters two kinds of archive search results, special events and unified log events.
 * Each kind gets a merge of a main result with an addon result and a filter by its own search
 * parameters.
 */
using Archiving = Gardalor.Archiving;

public interface ISpecialAndLogEventSearch
{
    Archiving.FindSpecialEventsResult MergeResults(Archiving.FindSpecialEventsResult mainRes, Archiving.FindSpecialEventsResult addonRes);
    Archiving.FindUnifiedLogEventsResult MergeResults(Archiving.FindUnifiedLogEventsResult mainRes, Archiving.FindUnifiedLogEventsResult addonRes);
    Archiving.FindSpecialEventsResult FilterResults(Archiving.FindSpecialEventsResult res, Archiving.SpecialEventsSearchParams specEvFilter);
    Archiving.FindUnifiedLogEventsResult FilterResults(Archiving.FindUnifiedLogEventsResult res, Archiving.UnifiedLogEventsSearchParams uniLogFilter);
}
