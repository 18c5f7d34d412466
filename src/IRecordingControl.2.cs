/*
 * Recording control that starts and stops recording with an initiator, force flag and seconds,
 * sets pre-record seconds, or resets.
 */
using Gardalor;

public interface IRecordingControl
{
    void StartRecording(RecordInitiatorTypes initiator, bool force, int seconds);
    void StopRecording(RecordInitiatorTypes initiator, bool force, int seconds);
    void SetPreRecordSeconds(int seconds);
    void ResetRecording();
}
