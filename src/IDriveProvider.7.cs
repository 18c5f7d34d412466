/*
 * Contract for looking up DriveInfo by path, the default drive or all drives, plus a refresh call.
 */
using System.Collections.Generic;
using System.IO;

public interface IDriveProvider
{
	DriveInfo GetDriveByPath(string location);
	DriveInfo GetDefaultDrive();
	IEnumerable<DriveInfo> GetAllDrives();
	void RefreshDrives();
}
