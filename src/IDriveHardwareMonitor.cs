/*
 * Refreshes and lists drive hardware, and reads or resets SMART data for one drive by name.
 */
using System.Collections.Generic;
using Gardalor;

public interface IDriveHardwareMonitor {
    void Refresh();

    List<DriveHardware> GetDrives();

    void ResetSmartCounters(string driveName);

    DriveHardwareSmartInfo GetSmartInfo(string driveName);
}
