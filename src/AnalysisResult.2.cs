/*
 * Carries one analysis outcome: classes, confirm and ignore flags, confidence, score, index-keyed
 * labels and two ColorRegion lists. Copies of the struct share the same labels and lists, because
 * those fields are references.
 */
using System.Collections.Generic;
using Gardalor.Analysis;

public struct AnalysisResult
{
    public PossibleClasses Classes;
    public bool IsConfirmed;
    public bool IsIgnored;
    public double Confidence;
    public Dictionary<int, string> Labels;
    public List<ColorRegion> Regions;
    public List<ColorRegion> Candidates;
    public double Score;
}
