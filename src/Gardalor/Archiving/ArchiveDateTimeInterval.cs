using System;

namespace Gardalor.Archiving
{
    /// <summary>
    /// A stretch of recorded archive of one channel.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ArchiveDateTimeInterval
    {
        public Guid ChannelId;

        public DateTime StartArchiveDateTime;

        public DateTime EndArchiveDateTime;
    }
}
