/*
 * Value type that bundles a tracking result: possible classes, tracked and confirmed flags,
 * confidence, score, labels, and candidate and matched regions.
 */
using System.Collections.Generic;
using Gardalor.Analysis;

public struct TrackingState {
	public PossibleClasses Classes;
	public bool IsTracked;
	public bool IsConfirmed;
	public double Confidence;
	public Dictionary<int, string> Labels;
	public List<DetectedRegion> Candidates;
	public List<DetectedRegion> Matches;
	public double Score;
}
