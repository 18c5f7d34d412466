/*
 * Loading states of a bot users list: running, loaded, or failed.
 */
namespace Gardalor.Action_ {
    public enum BotUsersListLoadingStatus {
        LoadingRunning, SuccessfullLoaded, ErrorLoading
    }
}
