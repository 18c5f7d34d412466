/*
 * Contract returning DriveInfo by name, for the system drive or for all drives, plus a Refresh
 * call.
 */
using System.Collections.Generic;
using System.IO;

public interface IDriveProvider
{
    DriveInfo GetDrive(string driveName);

    DriveInfo GetSystemDrive();

    IEnumerable<DriveInfo> GetAllDrives();

    void Refresh();
}
