/*
 * Looks up the drive for a path, the system drive or all drives, and can wait until drives are
 * available.
 */
using System.Collections.Generic;

public interface IDriveProvider
{
    System.IO.DriveInfo GetDrive(string path);
    System.IO.DriveInfo GetSystemDrive();
    IEnumerable<System.IO.DriveInfo> GetDrives();
    void WaitForDrivesAvailable();
}
