/*
 * Drive contract: rescan, list drives, check one drive by name, and read its SMART info.
 */
using System.Collections.Generic;
using Gardalor;

public interface IDriveMonitor
{
    void RescanDrives();
    List<DriveHardware> GetDrives();
    void CheckDrive(string drive);
    DriveHardwareSmartInfo GetDriveSmartInfo(string drive);
}
