using System;

namespace Gardalor.Archiving
{
    /// <summary>
    /// A run of consecutive archive days of one channel. Runs are ordered, and counted as the same
    /// run, by their start; the end may be moved while the run sits in a sorted set.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class SequenceArchiveDays : IComparable<SequenceArchiveDays>
    {
        public DateTime StartDateTime;

        public DateTime EndDateTime;

        public Guid ChannelId;

        public SequenceArchiveDays(DateTime startDateTime, DateTime endDateTime, Guid channelId)
        {
            StartDateTime = startDateTime;
            EndDateTime = endDateTime;
            ChannelId = channelId;
        }

        public int CompareTo(SequenceArchiveDays other)
        {
            if (other == null)
                return 1;
            return StartDateTime.CompareTo(other.StartDateTime);
        }
    }
}
