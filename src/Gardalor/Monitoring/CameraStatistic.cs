/*
 * Immutable per-camera statistics snapshot. The constructor takes per-stream statuses and derives
 * the obsolete single-value fields from them. It also derives the Status text from the connection
 * status.
 */
using System;
using System.Collections.Generic;
using Gardalor.Network;

namespace Gardalor.Monitoring
{
    [Serializable]
    [GardalorSerializable]
    public class CameraStatistic
    {
        public Guid Id { get; }
        public string Name { get; }

        /// <summary>
        /// This member and the next two obsolete members repeat values read from StreamsStatuses in
        /// the constructor.
        /// </summary>
        [Obsolete("Используйте StreamsStatuses")]
        public bool AltEnabled { get; }

        [Obsolete("Используйте StreamsStatuses")]
        public double ReceiveVideoMbps { get; }

        [Obsolete("Используйте StreamsStatuses")]
        public double ReceiveAltVideoMbps { get; }

        public double WriteVideoMbps { get; }
        public string Status { get; }
        public CameraStatus ConnectionStatus { get; }
        public Dictionary<StreamTypes, StreamStatus> StreamsStatuses { get; }

        public CameraStatistic(
            Guid id,
            string name,
            Dictionary<StreamTypes, StreamStatus> streamsStatuses,
            double writeVideoMbps,
            CameraStatus status)
        {
            Id = id;
            Name = name;
            // The dictionary must hold both the Alternative and Main keys. A missing key makes the
            // indexer throw KeyNotFoundException, and a null dictionary throws
            // NullReferenceException.
            AltEnabled = streamsStatuses[StreamTypes.Alternative].IsEnabled;
            StreamsStatuses = streamsStatuses;
            ReceiveVideoMbps = streamsStatuses[StreamTypes.Main].VideoMbps;
            ReceiveAltVideoMbps = streamsStatuses[StreamTypes.Alternative].VideoMbps;
            WriteVideoMbps = writeVideoMbps;
            ConnectionStatus = status;
            // Status is the description text of the same value stored in ConnectionStatus.
            Status = ChannelStreamTypeNames.GetDescription(status);
        }
    }
}
