/*
 * Plain value type that groups a class result with active and lock flags, a score and threshold,
 * labels keyed by integer, and positive and negative sample lists.
 */
using System.Collections.Generic;
using Gardalor.Analysis;

public struct ClassificationState
{
    public PossibleClasses Class;
    public bool IsActive;
    public bool IsLocked;
    public double Score;
    public Dictionary<int, string> Labels;
    public List<PixelSamplingParams> PositiveMatches;
    public List<PixelSamplingParams> NegativeMatches;
    public double Threshold;
}
