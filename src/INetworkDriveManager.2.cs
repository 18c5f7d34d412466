/*
 * Looks up drive info for a path, for the system drive or for all drives, and refreshes it. It
 * also shares, detaches or removes network folders described by NetworkDriveSettings or paths.
 */
using Gardalor.Config;
using System.Collections.Generic;
using System.IO;

public interface INetworkDriveManager 
{
	DriveInfo GetDriveInfo(string path);
	DriveInfo GetSystemDrive();

	IEnumerable<DriveInfo> GetDrives();
	void Refresh();

	string GetSharedFolderPath(string path);

	bool ShareOneNetworkFolder(NetworkDriveSettings ds, bool isServerRunNotAsSystem);

	bool DetachNetworkDrive(NetworkDriveSettings networkDriveSettings);

	void RemoveSharedFolder(string path);
}
