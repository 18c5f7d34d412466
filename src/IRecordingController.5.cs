/*
 * Starts and stops recording for a given initiator, optionally forced and with a duration. It also
 * sets the buffer length and resets recording.
 */
using Gardalor;

public interface IRecordingController
{
    void StartRecording(RecordInitiatorTypes initiator, bool isForced, int duration);

    void StopRecording(RecordInitiatorTypes initiator, bool isForced, int duration);

    void SetBufferLength(int length);

    void ResetRecording();
}
