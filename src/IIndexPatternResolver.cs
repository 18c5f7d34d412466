/*
 * Fills motion object indexes from indexator patterns; the list is passed by ref, so an
 * implementation may replace it outright.
 */
using System.Collections.Generic;
using Gardalor.Archiving.InteractiveSearch;

public interface IIndexPatternResolver
{
    void FillPatterns(List<IndexatorPattern> patterns, ref List<Gardalor.Analysis.MotionObjectIndex> indexes);
}
