/*
 * Disposable archive reader contract that positions on frames or times, restricts a time range,
 * and searches for frames under playback filters.
 */
using System;

public interface IArchiveReader : IDisposable
{
    void Close();

    ArchiveFrame GetCurrent();

    void Seek(ArchiveFrame frame);

    void Advance(ArchiveFrame frame);

    void SeekToTime(DateTime time);

    void SetRange(DateTime fromTime, DateTime toTime);

    /// <summary>
    /// Search defaults to Nearest with no time limit, and all three option flags default to false.
    /// </summary>
    ArchiveFrame Search(bool forward, double speed, bool keyFramesOnly, bool withSound, int width, int height, Guid sourceId, Gardalor.NewArchive.SearchTypes searchType = Gardalor.NewArchive.SearchTypes.Nearest, DateTime? limitTime = null, bool option1 = false, bool option2 = false, bool option3 = false);
}
