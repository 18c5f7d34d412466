/*
 * Base for the concrete schedules. It adds to ScheduledTask an analytic id, a WasScheduled flag
 * kept only in memory, and a shortcut that treats the first action as the task's report action.
 */
using System;
using System.Linq;
using Gardalor.Action_;

namespace Gardalor.Schedule
{
    [Serializable]
    [GardalorSerializable]
    public abstract class AnalyticScheduledTask : ScheduledTask
    {
        /// <summary>
        /// Marked NonSerialized, so it reads false again after the task is deserialized.
        /// </summary>
        [NonSerialized] private bool _wasScheduled;
        private Guid _analyticId;

        public AnalyticScheduledTask()
        {
            // Overwrites the start time the base constructor already set with a fresh reading of
            // the clock.
            localStartDateTime = DateTime.Now;
        }

        public AnalyticScheduledTask(String name, String description)
            : base(name, description) { }

        public Guid AnalyticId
        {
            get { return _analyticId; }
            set { _analyticId = value; }
        }

        public bool WasScheduled
        {
            get { return _wasScheduled; }
            set { _wasScheduled = value; }
        }

        public ReportAction ReportAction
        {
            // Null when there are no actions or when the first one is not a ReportAction.
            get { return Actions.FirstOrDefault() as ReportAction; }
            set
            {
                // Setting the property replaces the whole action list with this single action.
                Actions.Clear();
                Actions.Add(value);
            }
        }
    }
}
