/*
 * Looks up a drive by name, the system drive or all drives, and offers a refresh call.
 */
using System.Collections.Generic;
using System.IO;

public interface IDriveProvider
{
    DriveInfo GetDrive(string name);

    DriveInfo GetSystemDrive();

    IEnumerable<DriveInfo> GetDrives();

    void RefreshDrives();
}
