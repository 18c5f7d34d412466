/*
 * Looks up drives by path, lists drives and the system drive, refreshes them, maps paths, and
 * shares, detaches or disconnects network drives.
 */
using System.Collections.Generic;
using System.IO;
using Gardalor.Config;

public interface INetworkDriveManager
{
    DriveInfo GetDriveInfo(string path);
    DriveInfo GetSystemDrive();
    IEnumerable<DriveInfo> GetDrives();
    void RefreshDrives();
    string GetMappedPath(string path);
    bool ShareOneNetworkFolder(NetworkDriveSettings ds, bool isServerRunNotAsSystem);
    bool DetachNetworkDrive(NetworkDriveSettings networkDriveSettings);
    void DisconnectDrive(string path);
}
