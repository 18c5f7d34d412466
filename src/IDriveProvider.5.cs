/*
 * Wraps DriveInfo lookups by path, for the system drive, or across all drives, with a Refresh
 * call.
 */
using System.IO;
using System.Collections.Generic;

public interface IDriveProvider
{
    DriveInfo GetDrive(string path);
    DriveInfo GetSystemDrive();
    IEnumerable<DriveInfo> GetAllDrives();
    void Refresh();
}
