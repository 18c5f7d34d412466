using System;

namespace Gardalor.IpDevices.Storage.Archive
{
    /// <summary>
    /// One recorded interval of a device's own archive.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ArchiveFragment
    {
        public ArchiveFragment(DateTime startTime, DateTime endTime)
        {
            StartTime = startTime;
            EndTime = endTime;
        }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }
    }
}
