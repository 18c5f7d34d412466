/*
 * Holds one analysis outcome: candidate classes, confirmed and suppressed flags, confidence and
 * score values, a label map keyed by int, and two lists of pixel statistics.
 */
#region

using System.Collections.Generic;
using Gardalor.Analysis;

#endregion

public struct AnalysisResult
{
    public PossibleClasses ClassCandidates;
    public bool IsConfirmed;
    public bool IsSuppressed;
    public double Confidence;
    public Dictionary<int, string> Labels;
    public List<PixelStatistics> PrimaryMatches;
    public List<PixelStatistics> SecondaryMatches;
    public double Score;
}
