using System;

namespace Gardalor.Archiving
{
    /// <summary>
    /// State of a frame part search, sent between the found links: the time checked last, whether
    /// the search has finished, whether frames were found, and the source they come from. A value
    /// type, so a reader may change its copy (SearchFinished) without touching the one received.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public struct ArchiveFramePartResultStatus
    {
        /// <summary>
        /// Nothing checked, nothing found, search not finished.
        /// </summary>
        public static readonly ArchiveFramePartResultStatus Empty = new ArchiveFramePartResultStatus();

        public DateTime LastCheckedTime;

        public bool SearchFinished;

        public bool FramesFinded;

        public Guid SourceId;

        public ArchiveFramePartResultStatus(DateTime lastCheckedTime, bool searchFinished, bool framesFinded, Guid sourceId)
        {
            LastCheckedTime = lastCheckedTime;
            SearchFinished = searchFinished;
            FramesFinded = framesFinded;
            SourceId = sourceId;
        }
    }
}
