/*
 * Holds camera detection state: classes, flags, score, threshold, labels, and current and pending
 * settings.
 */
using System.Collections.Generic;

public struct CameraStateSnapshot
{
	public Gardalor.Analysis.PossibleClasses Classes;
	public bool IsActive;
	public bool IsLocked;
	public double Score;
	public Dictionary<int, string> LabelsById;
	public List<RawDetectionSettings> Entries;
	public List<RawDetectionSettings> PendingEntries;
	public double Threshold;
}
