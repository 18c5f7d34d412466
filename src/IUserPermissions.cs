/*
 * Service exposing five read-only capability flags: record, playback, export, manage and monitor.
 */
using Gardalor;

public interface IUserPermissions : IService
{
    bool CanRecord { get; }
    bool CanPlayback { get; }
    bool CanExport { get; }
    bool CanManage { get; }
    bool CanMonitor { get; }
}
