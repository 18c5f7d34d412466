/*
 * Service describing the host environment: host and user names, install, data, log and temp paths,
 * the machine id and whether a port is available. It also creates or opens named mutexes, event
 * wait handles and memory-mapped files, builds process start info, and refreshes its environment
 * data.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.MemoryMappedFiles;
using System.Threading;

public interface IEnvironmentInfo : Gardalor.IService
{
	string GetHostName();
	string InstallPath { get; }
	string ProductName { get; }
	string DataPath { get; }
	string LogPath { get; }
	string TempPath { get; }
	string MachineId { get; }
	bool IsPortAvailable(int port);
	string GetUserName();
	Mutex OpenMutex(string name, out bool createdNew);
	Mutex CreateMutex(string name);
	EventWaitHandle OpenEventWaitHandle(string name, bool initialState);
	MemoryMappedFile OpenMemoryMappedFile(string name, int capacity);
	ProcessStartInfo CreateProcessStartInfo(string fileName, string arguments);
	void RefreshEnvironment();
	/// <summary>
	/// A text describing the host's configuration, which the host logs once it has started.
	/// </summary>
	string BuildTextOfHostConfiguration();
	IEnumerable<double[]> GetDataPoints();
}
