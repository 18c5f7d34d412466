/*
 * Value record of a classification outcome: possible classes, completion and stability flags,
 * confidence, integer-keyed labels, entry and exit frame metrics, and a threshold.
 */
using System.Collections.Generic;
using Gardalor.Analysis;

public struct ClassificationResult
{
    public PossibleClasses Classes;
    public bool IsComplete;
    public bool IsStable;
    public double Confidence;
    /// <summary>
    /// Copying this struct copies only references, so every copy shares the same Labels, Entries
    /// and Exits collections.
    /// </summary>
    public Dictionary<int, string> Labels;
    public List<FrameMetrics> Entries;
    public List<FrameMetrics> Exits;
    public double Threshold;
}
