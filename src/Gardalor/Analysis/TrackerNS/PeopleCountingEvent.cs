using System;

using System.Runtime.InteropServices;
using RFP = Gardalor.RealTimeFrameProviding;

namespace Gardalor.Analysis.TrackerNS
{
    /// <summary>
    /// Событие из трекера людей в соответствии с их пересечением линии (направление входа или выхода)
    /// </summary>
    [RFP.EventSaveable(RFP.EventSaveMode.SaveBySetting, "PeopleCounting", RFP.EventGenerationFrequency.Frequent)]
    [Guid("2DCFE220-78A3-474B-8AA5-495533F81412")]
    [Serializable]
    public class PeopleCountingEvent : RFP.RawEvent
    {
        /// <summary>
        /// Уникальный идентификатор тревоги детектора движения. 
        /// Используется при определении тревог из сценариев
        /// </summary>
        [RFP.EventFieldSaveableOrScenariesUsable(0, true)]
        public Guid AlertID;

        /// <summary>
        ///  счётчик входа
        /// </summary>
        [RFP.EventFieldSaveableOrScenariesUsable(1, false)]
        public Int64 InCount;

        /// <summary>
        ///  счётчик выхода
        /// </summary>
        [RFP.EventFieldSaveableOrScenariesUsable(2, false)]
        public Int64 OutCount;

        /// <summary>
        /// Start of the counting interval; DeltaTime is measured from here.
        /// </summary>
        [RFP.EventFieldSaveableOrScenariesUsable(3, false)]
        public DateTime FirstTime;

        [RFP.EventFieldSaveableOrScenariesUsable(4, false)]
        public DateTime EndTime;



        /// <summary>
        /// Negative if EndTime precedes FirstTime.
        /// </summary>
        public TimeSpan DeltaTime { get { return EndTime - FirstTime; } }
    }
}
