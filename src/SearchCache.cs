/*
 * Matches index patterns against a list passed by ref, so an implementation may replace that list.
 */
using System.Collections.Generic;
using Gardalor.Archiving.InteractiveSearch;

public interface SearchCache
{
    void MatchPatterns(List<IndexatorPattern> patterns, ref List<AbstractIndex> indexes);
}
