using System;
using System.Windows;

public interface IRecordingMetadata {
	/// <summary>
	/// Sets the recording start time and label.
	/// </summary>
	void SetStartTime(DateTime startTime);
	void SetLabel(string label);
}
