/*
 * Navigates archive by cursors: moving to the first or last cursor, setting or removing the
 * current one, seeking to a time or a range, searching, and checking whether more archive remains.
 */
using System;
using Gardalor.NewArchive;

public interface IArchiveNavigator : IDisposable
{
    void Reset();
    IArchiveCursor MoveToFirst();

    IArchiveCursor MoveToLast();

    void SetCurrentCursor(IArchiveCursor cursor);

    void RemoveCursor(IArchiveCursor cursor);

    void SeekToTime(DateTime time);

    void SetTimeRange(DateTime startTime, DateTime endTime);

    /// <summary>
    /// Both search methods take the same twelve parameters, and the last five are optional,
    /// defaulting to a nearest search.
    /// </summary>
    IArchiveCursor SearchArchive(bool forward, double speed, bool keyFramesOnly, bool includeSound, int width, int height, Guid channelId, SearchTypes searchType = SearchTypes.Nearest, DateTime? time = null, bool exact = false, bool skipGaps = false, bool synchronous = false);

    IArchiveCursor FindArchive(bool forward, double speed, bool keyFramesOnly, bool includeSound, int width, int height, Guid channelId, SearchTypes searchType = SearchTypes.Nearest, DateTime? time = null, bool exact = false, bool skipGaps = false, bool synchronous = false);

    bool HasMoreArchive();
}
