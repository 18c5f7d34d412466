/*
 * Declares drive hardware queries: refreshing, listing drives, and a cancellable self-test and
 * SMART info per drive letter.
 */
using System.Collections.Generic;
using System.Threading;
using Gardalor;

// ReSharper disable once CheckNamespace
public interface StorageApi
{
	void Refresh();

	List<DriveHardware> GetDrives();

	void RunSelfTest(string driveLetter, CancellationToken cancellationToken);

	DriveHardwareSmartInfo GetSmartInfo(string driveLetter);
}
