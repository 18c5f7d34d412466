/*
 * Contract for refreshing, listing and self-testing drives and reading their SMART information by
 * device id.
 */
using System.Collections.Generic;

using Gardalor;

public interface IDriveHardwareManager
{
	void RefreshDrives();

	List<DriveHardware> GetDrives();

	void RunSelfTest(string deviceId);

	DriveHardwareSmartInfo GetSmartInfo(string deviceId);
}
