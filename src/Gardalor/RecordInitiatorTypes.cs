/*
 * Who started a recording: a user, a scheduled task, or a scenario action.
 */
namespace Gardalor {
    public enum RecordInitiatorTypes {
        User,
        ScheduledTask,
        ScenarioAction,
    }
}
