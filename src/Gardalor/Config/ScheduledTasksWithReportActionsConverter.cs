using System.Collections.Generic;
using System.Linq;
using Gardalor.Action_;
using Gardalor.Schedule;

namespace Gardalor.Config
{
    /// <summary>
    /// Brings the scheduled tasks of every channel to the form that AnalyticScheduledTask reads:
    /// a task that sends a report holds that one ReportAction only. A task saved with several report
    /// actions, or with report actions beside other actions, keeps its other actions (or, when it
    /// has none, its first report action), and each other report action moves into a copy of the
    /// task with a new id. Tasks already in that form are left as they are, so it may run on every load.
    /// </summary>
    public static class ScheduledTasksWithReportActionsConverter
    {
        public static void ConvertToAnalyticScheduledTasks(CommonConfig config)
        {
            if (config == null || config.ChannelsConfig == null || config.ChannelsConfig.SecChannels == null)
                return;

            foreach (SecChannel channel in config.ChannelsConfig.SecChannels)
            {
                if (channel.SheduledTasksList == null)
                    continue;

                var converted = new List<ScheduledTask>();
                foreach (ScheduledTask task in channel.SheduledTasksList)
                {
                    converted.Add(task);

                    var analyticTask = task as AnalyticScheduledTask;
                    if (analyticTask == null || task.Actions == null || task.Actions.Count < 2)
                        continue;

                    List<ReportAction> reportActions = task.Actions.OfType<ReportAction>().ToList();
                    if (reportActions.Count == 0)
                        continue;

                    List<IAction> otherActions = task.Actions.Where(a => !(a is ReportAction)).ToList();
                    List<ReportAction> movedActions = reportActions;
                    if (otherActions.Count == 0)
                    {
                        otherActions.Add(reportActions[0]);
                        movedActions = reportActions.Skip(1).ToList();
                    }

                    foreach (ReportAction reportAction in movedActions)
                    {
                        var copy = (AnalyticScheduledTask)task.GetCopyWithNewId();
                        copy.ReportAction = reportAction;
                        converted.Add(copy);
                    }

                    task.Actions.Clear();
                    task.Actions.AddRange(otherActions);
                }
                channel.SheduledTasksList = converted;
            }
        }
    }
}
