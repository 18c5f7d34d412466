/*
 * Keeps a dictionary from each scheduled task to the time it last ran, and makes sure that
 * dictionary exists after deserialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Gardalor.Schedule
{
    [Serializable]
    [GardalorSerializable]
    public class SchedulePoolLastTime
    {
        private Dictionary<ScheduledTask, DateTime> _taskLastDateTimes;

        public Dictionary<ScheduledTask, DateTime> TaskLastDateTimes
        {
            get { return _taskLastDateTimes; }
        }

        public SchedulePoolLastTime()
        {
            _taskLastDateTimes = new Dictionary<ScheduledTask, DateTime>();
        }

        [OnDeserialized]
        private void OnDeserializedMethod(StreamingContext context)
        {
            if (_taskLastDateTimes == null)
            {
                _taskLastDateTimes = new Dictionary<ScheduledTask, DateTime>();
            }
        }
    }
}
