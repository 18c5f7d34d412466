/*
 * Pool contract for adding, conditionally adding and removing scheduled tasks, and for starting
 * pooled ones.
 */
namespace Gardalor.Schedule
{
    public interface ISchedulePool
    {
        void AddTask(ScheduledTask task);
        void AddTaskIfNeeded(ScheduledTask task);
        void RemoveTask(ScheduledTask task);
        void StartTasksFromPoolIfNeed();
    }
}
