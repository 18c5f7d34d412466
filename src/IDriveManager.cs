using System.Collections.Generic;
using System.IO;
using Gardalor.Config;

public interface IDriveManager
{
	DriveInfo GetDriveInfo(string path);

	DriveInfo GetDefaultDrive();

	IEnumerable<DriveInfo> GetDrives();

	void RefreshDrives();

	string GetDriveLabel(string path);

	bool ShareOneNetworkFolder(NetworkDriveSettings ds, bool isServerRunNotAsSystem);

	bool DetachNetworkDrive(NetworkDriveSettings networkDriveSettings);

	void ReleaseDrive(string path);
}
