/*
 * Holds a video analyst id together with its usage count, storing both exactly as given.
 */
using System;

namespace Gardalor.Telemetry.Models
{
    [GardalorSerializable]
    [Serializable]
    internal class VideoAnalystUsageInfo
    {
        public VideoAnalystUsageInfo(Guid id, int count)
        {
            this.AnalystId = id;
            this.AnalystUsageCount = count;
        }

        public Guid AnalystId { get; }
        public int AnalystUsageCount { get; }
    }
}
