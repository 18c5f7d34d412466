using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// One reading of a sound detector: the current level, the background level, the level that
    /// counts as loud, and the spectrum when the detector computes one (null otherwise).
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class SoundDetectorData
    {
        public double Level { get; set; }

        public double BkgLevel { get; set; }

        public double DetectLevel { get; set; }

        public double[] Spectr { get; set; }
    }
}
