/*
 * Drive lookup by path, the system drive or the full list, with an explicit refresh.
 */
using System.Collections.Generic;
using System.IO;

public interface IDriveProvider
{
    DriveInfo GetDriveByPath(string path);
    DriveInfo GetSystemDrive();
    IEnumerable<DriveInfo> GetAllDrives();
    void RefreshDrives();
}
