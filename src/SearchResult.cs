/*
 * Carries one search outcome as public mutable fields: classes, motion and reversal flags, a
 * score, int-keyed labels, matched and unmatched parts, and elapsed seconds.
 */
using System.Collections.Generic;

using Gardalor.Analysis;

public struct SearchResult
{
    public PossibleClasses Classes;

    public bool HasMotion;

    public bool IsReversed;

    public double Score;

    public Dictionary<int, string> Labels;

    public List<MatchedPart> MatchedParts;

    public List<MatchedPart> UnmatchedParts;

    public double ElapsedSeconds;
}
