using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Where and how an archive stream plays: from which time, how the first frame is looked
    /// for, in which direction (null: not moving) and at what speed.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ArchiveSubStreamParameters
    {
        public ArchiveSubStreamParameters(DateTime startTime, DvrSearchMode dvrSearchMode, bool? forward, double speed)
        {
            StartTime = startTime;
            DvrSearchMode = dvrSearchMode;
            Forward = forward;
            Speed = speed;
        }

        public DateTime StartTime { get; private set; }

        public DvrSearchMode DvrSearchMode { get; private set; }

        public bool? Forward { get; private set; }

        public double Speed { get; private set; }
    }
}
