/*
 * Starts and stops recording for an initiator type and plan number, sets a buffer size, and
 * flushes.
 */
using Gardalor;

public interface IRecordingController {
    void StartRecording(RecordInitiatorTypes recordInitiatorType, bool startRecord, int planNumber);

    void StopRecording(RecordInitiatorTypes recordInitiatorType, bool startRecord, int planNumber);

    void SetBufferSize(int size);

    void Flush();
}
