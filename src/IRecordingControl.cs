using Gardalor;

/// <summary>
/// Defines recording start and stop by initiator, with a forced flag and a duration, plus quality
/// level and reset.
/// </summary>
public interface IRecordingControl
{
    void StartRecording(RecordInitiatorTypes initiatorType, bool isForced, int duration);

    void StopRecording(RecordInitiatorTypes initiatorType, bool isForced, int duration);

    void SetQualityLevel(int level);

    void Reset();
}
