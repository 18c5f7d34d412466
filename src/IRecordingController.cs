using Gardalor;

/// <summary>
/// Интерфейс управления записью данных в архив.
/// </summary>
public interface IRecordingController
{
    /// <summary>
    /// Start and Stop take the same arguments: initiator type, permanence flag and duration.
    /// </summary>
    void StartRecording(RecordInitiatorTypes initiatorType, bool isPermanent, int duration);

    void StopRecording(RecordInitiatorTypes initiatorType, bool isPermanent, int duration);

    void SetRecordingQuality(int quality);

    void FlushRecording();
}
