/*
 * Contract for a disposable archive playback cursor: its position can be read, set or bounded by
 * time, and Search locates an ArchiveFrameItem.
 */
using System;

namespace Gardalor
{
    public interface IArchivePlayer : IDisposable
    {
        void Stop();
        ArchiveFrameItem GetPosition();
        void Seek(ArchiveFrameItem item);
        void SeekTo(ArchiveFrameItem item);
        void SetStartTime(DateTime startTime);
        void SetRange(DateTime from, DateTime to);

        /// <summary>
        /// Only direction, speed, stream kind, the key-frame filter, size limits and channel are
        /// required. The search type defaults to Nearest, time defaults to null, and strict,
        /// skipEmpty and noCache default to false.
        /// </summary>
        ArchiveFrameItem Search(bool forward, double speed,
            bool isVideo, bool keyFramesOnly, int maxWidth, int maxHeight, Guid channelId, Gardalor.NewArchive.SearchTypes searchType = Gardalor.NewArchive.SearchTypes.Nearest,
            DateTime? time = null, bool strict = false, bool skipEmpty = false,
            bool noCache = false);
    }
}
