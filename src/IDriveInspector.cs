using System.Collections.Generic;
using System.Threading;
using Gardalor;

/// <summary>
/// Provides access to the identification information about hard-drives and their parameters.
/// </summary>
public interface IDriveInspector
{
    void RefreshDrives();

    List<DriveHardware> GetDrives();

    /// <summary>
    /// Takes a CancellationToken, so a status update can be cancelled.
    /// </summary>
    void UpdateDriveStatus(string deviceId, CancellationToken cancellationToken);

    /// <summary>
    /// Nullable result, so callers must handle null for a deviceId.
    /// </summary>
    DriveHardwareSmartInfo? GetDriveSmartInfo(string deviceId);
}
