/*
 * Stages of a server update, from unknown through download, installation, revert or manual update.
 */
namespace Gardalor.ServerUpdate
{
    public enum ServerUpdateStates
    {
        Unknown,
        UpdateNotStarted,
        DownloadingUpdate,
        ReadyToInstall,
        InstallingUpdate,
        RevertingUpdate,
        NeedManualUpdate
    };
}
