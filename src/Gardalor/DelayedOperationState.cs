/*
 * Stages of a delayed operation, listed from NotStarted to Finished; NotStarted is the zero value.
 */
namespace Gardalor {
    public enum DelayedOperationState {
        NotStarted,
        JustStarted,
        Waiting,
        Running,
        Finished,
    }
}
