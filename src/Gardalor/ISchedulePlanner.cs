/*
 * Contract that checks whether a UTC time is scheduled for a status, reports the queue length, and
 * schedules state by priority and id.
 */
namespace Gardalor
{
    public interface ISchedulePlanner
    {
        bool IsSheduled(System.DateTime utcTime, Gardalor.Config.SelectedStatus status);
        int QueueLength { get; }
        object Schedule(int priority, System.Guid id, object state);
    }
}
