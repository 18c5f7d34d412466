/*
 * Starts and stops recording per initiator type with a flag and value, sets buffer seconds, and
 * resets recording.
 */
using Gardalor;

public interface IRecordingControl
{
    void StartRecording(RecordInitiatorTypes initiatorType, bool option, int value);
    void StopRecording(RecordInitiatorTypes initiatorType, bool option, int value);
    void SetBufferSeconds(int seconds);
    void ResetRecording();
}
