/*
 * Value type holding one analysis outcome; copies share its label dictionary and zone lists, since
 * those are reference types.
 */
using Gardalor.Analysis;
using System.Collections.Generic;

public struct AnalysisResult
{
    public PossibleClasses Classes;
    public bool IsDetected;
    public bool IsAlarm;
    public double Confidence;
    public Dictionary<int, string> LabelsById;
    public List<MotionRegion> PrimaryZones;
    public List<MotionRegion> SecondaryZones;
    public double Threshold;
}
