/*
 * Holds the detection level for sound analysis, defaulting to 1000. The class is marked both
 * Serializable and GardalorSerializable.
 */
using System;

namespace Gardalor.Analysis.SoundAnalysis
{
    /// <summary>
    /// Параметры для анализа аудио
    /// </summary>
    [Serializable]
    [GardalorSerializable()]
    public class SoundDetectorParameters
    {
        public double DetectionLevel
        {
            get { return _detectionLevel; }
            set { _detectionLevel = value; }
        }
        private double _detectionLevel = 1000;
    }
}
