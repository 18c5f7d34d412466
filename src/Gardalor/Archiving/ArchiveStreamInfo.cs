using System;
using Gardalor;

namespace Gardalor.Archiving
{
    /// <summary>
    /// Statistics for an archived stream over the sample interval; the two Fps fields are the mean
    /// and standard deviation from AnalyzedCount frames.
    /// </summary>
    [GardalorSerializable]
    [Serializable]    
    public class ArchiveStreamInfo
    {
        //средняя scr_fps
        public double AverageFps;
        //стандартное отклонение
        public double StandartFps;

        //средний размер кадра
        public double AverageFrameSizeInBytes;
        //коэффициент P/I
        public double PdivI;
        //число кадров, для которых собиралась статистика
        public Int32 AnalyzedCount;

        //выборка актуальна для интервала
        public DateTime AnalyzedBeginTime;
        public DateTime AnalyzedEndTime;     
    }
}
