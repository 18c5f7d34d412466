/*
 * Contract for refreshing, listing and removing drives and for reading SMART data, with drives
 * named by string.
 */
using Gardalor;
using System.Collections.Generic;

public interface IDriveMonitor
{
    void RefreshDrives();

    List<DriveHardware> GetDrives();

    void RemoveDrive(string drive);

    DriveHardwareSmartInfo GetSmartInfo(string drive);
}
