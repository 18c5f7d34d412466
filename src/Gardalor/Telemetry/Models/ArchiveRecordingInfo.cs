/*
 * Counts cameras by archive recording mode, making one Count pass over the channel list for each
 * of the four modes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Config;

namespace Gardalor.Telemetry.Models
{
    [GardalorSerializable]
    [Serializable]
    internal class ArchiveRecordingInfo
    {
        public ArchiveRecordingInfo(List<SecChannel> cameras)
        {
            // Each counter matches exactly one ChannelArchiveModes value. A channel in any mode
            // other than these four is counted by none of them, so the totals can sum to less than
            // cameras.Count.
            CamerasWithArchiveAlwaysOn = cameras.Count(channel => channel.ArchiveMode == ChannelArchiveModes.AlwaysOn);
            CamerasWithScheduledArchiveRecording = cameras.Count(channel => channel.ArchiveMode == ChannelArchiveModes.BySchedule);
            // Channels in MDandManual mode are reported under the motion-detector counter.
            CamerasWithArchiveRecordingByMotionDetector = cameras.Count(channel => channel.ArchiveMode == ChannelArchiveModes.MDandManual);
            CamerasWithManualArchiveRecording = cameras.Count(channel => channel.ArchiveMode == ChannelArchiveModes.OnlyManual);
        }

        public int CamerasWithArchiveAlwaysOn { get; }
        public int CamerasWithArchiveRecordingByMotionDetector { get; }
        public int CamerasWithManualArchiveRecording { get; }
        public int CamerasWithScheduledArchiveRecording { get; }
    }
}
