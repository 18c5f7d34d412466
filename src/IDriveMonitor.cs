/*
 * Refreshes and lists drive hardware, runs a cancellable SMART test on a named drive, and reads
 * that drive's SMART information.
 */
using Gardalor;
using System.Collections.Generic;
using System.Threading;

public interface IDriveMonitor
{
    void Refresh();
    List<DriveHardware> GetDrives();
    void RunSmartTest(string driveName, CancellationToken cancellationToken);
    DriveHardwareSmartInfo GetSmartInfo(string driveName);
}
