/*
 * Starts and stops recording for an initiator type with force and duration, sets a quality level,
 * and resets recording.
 */
using Gardalor;

public interface IRecordingCommands
{
	void StartRecordingFor(RecordInitiatorTypes initiator, bool force, int duration);
	void StopRecordingFor(RecordInitiatorTypes initiator, bool force, int duration);
	void SetQualityLevel(int level);
	void ResetRecording();
}
