/*
 * Builds motion object indexes from indexator patterns; objects is passed by ref, so
 * implementations may replace the caller's list.
 */
using System.Collections.Generic;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.Logger;

#pragma warning disable 612

// ReSharper disable once InconsistentNaming
public interface IPatternIndexBuilder
{
    void BuildPatternIndex(List<IndexatorPattern> sample, ref List<Gardalor.Analysis.MotionObjectIndex> objects);
}
