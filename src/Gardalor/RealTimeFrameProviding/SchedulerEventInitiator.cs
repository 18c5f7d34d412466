using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// An event caused by a scheduled task: the task's name and description are saved with it.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("6F3A2C1E-8B4D-4E7A-9C25-1D0B7E5A3F48")]
    public class SchedulerEventInitiator : EventInitiator
    {
        [EventFieldSaveableOrScenariesUsable(0, false, true)]
        public string TaskName;

        [EventFieldSaveableOrScenariesUsable(1, false, true)]
        public string TaskDescription;

        public SchedulerEventInitiator(string taskName, string taskDescription)
        {
            EventInitiatorType = EventInitiatorTypes.Scheduler;
            TaskName = taskName;
            TaskDescription = taskDescription;
        }
    }
}
