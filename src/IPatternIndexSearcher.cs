/*
 * Searches by a list of patterns and writes motion object indexes into a list passed by ref, so
 * the callee may replace that list as well as fill it.
 */
using System.Collections.Generic;
using Gardalor.Archiving.InteractiveSearch;

#pragma warning disable 1591
#pragma warning disable 1591
public interface IPatternIndexSearcher
{
    void SearchIndex(List<IndexatorPattern> patterns, ref List<Gardalor.Analysis.MotionObjectIndex> results);
}
#pragma warning restore 1591
