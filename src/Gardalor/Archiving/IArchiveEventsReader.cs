using System;

namespace Gardalor.Archiving
{
    /// <summary>
    /// Reads events and frames from the archive for analysts, actions and reports.
    /// </summary>
    public interface IArchiveEventsReader
    {
        FindSpecialEventsResult FindSpecialEvents(SpecialEventsSearchParams searchParams);

        /// <summary>
        /// Same search over the system's own events (source CoreEvent.SystemEventId).
        /// </summary>
        FindSpecialEventsResult FindSpecialSystemEvents(SpecialEventsSearchParams searchParams);

        /// <summary>
        /// Finds the video frame nearest to time on the channel and returns it as a JPEG buffer with
        /// its image format, size, cache index and time; false when there is none.
        /// </summary>
        bool FindVideoFrameNearest(Guid channelId, DateTime time, out int image, out int width, out int height,
            out int cachedFrameIdx, out byte[] jpgBuffer, out DateTime? frameTime, ArchiveFrameSearchDirection direction);
    }
}
