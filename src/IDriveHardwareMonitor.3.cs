/*
 * Lists drive hardware and gives SMART info by drive name, with a full refresh and a per-drive
 * refresh.
 */
using System.Collections.Generic;
using Gardalor;

public interface IDriveHardwareMonitor
{
    void Refresh();

    List<DriveHardware> GetDrives();

    void RefreshDrive(string drive);

    DriveHardwareSmartInfo GetSmartInfo(string drive);
}
