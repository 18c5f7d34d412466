/*
 * Schedules a single run at the start time. Before that time the start is the next run, after it
 * the previous run, and the two are never both set.
 */
using System;

namespace Gardalor.Schedule
{
    [Serializable]
    [GardalorSerializable]
    public sealed class ScheduledOnceOnlyTask : AnalyticScheduledTask
    {
        public override string DescrForLog
        {
            get { return "disposable"; }
        }

        public ScheduledOnceOnlyTask(String name, String description)
            : base(name, description)
        {
        }

        public ScheduledOnceOnlyTask(DateTime runTime)
        {
            // ToLocalTime leaves a Local value as it is and treats an Unspecified one as UTC.
            localStartDateTime = runTime.ToLocalTime();
        }

        public override void GetPlannedRunDateTime(DateTime currDt, out DateTime? nextDt, out DateTime? prevDt)
        {
            nextDt = prevDt = null;
            // A current time equal to the start still reports the start as next.
            if (LocalStartDateTime >= currDt)
                nextDt = LocalStartDateTime;
            else
                prevDt = LocalStartDateTime;
        }
    }
}
