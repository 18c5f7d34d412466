/*
 * Looks up DriveInfo by path, returns the system drive or all drives, and offers Refresh.
 */
using System.Collections.Generic;
using System.IO;

public interface IDriveProvider
{
    DriveInfo GetDrive(string path);
    DriveInfo GetSystemDrive();
    IEnumerable<DriveInfo> GetDrives();
    void Refresh();
}
