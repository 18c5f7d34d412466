/*
 * Contract to rescan drives, list them, remove one by its string key and read its SMART data.
 */
using System.Collections.Generic;
using Gardalor;

public interface IDriveHardwareMonitor
{
    void Rescan();

    List<DriveHardware> GetDrives();

    void RemoveDrive(string drive);

    DriveHardwareSmartInfo GetSmartInfo(string drive);
}
