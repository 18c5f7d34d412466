/*
 * Server update result codes, where Success is 0 and each failure kind has its own nonzero code.
 */
namespace Gardalor.ServerUpdate
{
    public enum ServerUpdateErrors
    {
        Success = 0,
        UnknownProblem = 1,
        CopyError = 2,
        LaunchProgrammError = 3,
        InstallerNotFound = 4,
        ConfigBackupFailed = 5,
        StopServerFailed = 6,
        UpdaterNotStarted = 7
    };
}
