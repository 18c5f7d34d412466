/*
 * Drive hardware contract to refresh, list drives, mount by path, and read SMART info by path.
 */
using System.Collections.Generic;
using Gardalor;

public interface IDriveHardwareService
{
	void Refresh();

	List<DriveHardware> GetDrives();

	void MountDrive(string drivePath);

	DriveHardwareSmartInfo GetSmartInfo(string drivePath);
}
