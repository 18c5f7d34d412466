using System;

public interface IRecordLookup : Gardalor.IService
{
    /// <summary>
    /// These follow the Try shape: frame, and frameTime for TryFindRecord, should be read only when
    /// the result is true.
    /// </summary>
    bool TryGetRecord(Guid id, out IImageFrame frame);
    /// <summary>
    /// frameTime is reported apart from the requested time. Callers that need the found frame's own
    /// timestamp should use it rather than time.
    /// </summary>
    bool TryFindRecord(Guid channelId, System.DateTime time, out IImageFrame frame, out System.DateTime frameTime);
    bool TryFindRecordAt(Guid channelId, System.DateTime time, out IImageFrame frame);
}
