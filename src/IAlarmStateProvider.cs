using Gardalor;
using System;

public interface IAlarmStateProvider : IService
{
    /// <summary>
    /// Return False if we have no alarm on the given analyser now
    /// </summary>
    bool TryGetArchive(Guid analyzerId, out IDecodedFrame info);
    /// <summary>
    /// Return False if we have no alarm on the given analyser at given moment
    /// </summary>
    bool TryGetArchiveAt(Guid analyzerId, DateTime time, out IDecodedFrame info, out DateTime begin);
    /// <summary>
    /// Return False if we have no alarm on the given analyser until `timeLimit`
    /// </summary>
    bool TryGetArchiveBefore(Guid analyzerId, DateTime timeLimit, out IDecodedFrame info);
}
