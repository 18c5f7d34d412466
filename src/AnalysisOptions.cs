/*
 * Mutable settings bundle for an analysis run. Because it is a struct, copies share the Labels
 * dictionary and the Colors and Regions lists.
 */
using System.Collections.Generic;
using System.Drawing;
using Gardalor.Analysis;

public struct AnalysisOptions
{
    public PossibleClasses ObjectClasses;
    public double Threshold;
    public bool IsActive;
    public Dictionary<int, string> Labels;
    public List<Color> Colors;
    public List<ColorRegionSample> Regions;
}
