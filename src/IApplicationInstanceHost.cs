/*
 * Exposes the names and paths for named system objects (a mutex, an event, a memory-mapped file
 * and a pipe) along with a lock-file path and a port availability check. It also has factory calls
 * that create or open those objects, builds process start info, returns sample arrays, and offers
 * a Release call.
 */
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using System.IO.MemoryMappedFiles;
using System.Security.Principal;

public interface IApplicationInstanceHost
{
	string GetInstanceId();
	string ApplicationName { get; }
	string ExecutablePath { get; }
	string MutexName { get; }
	string EventName { get; }
	string MemoryMapName { get; }
	string PipeName { get; }
	bool IsPortAvailable(int port);
	string GetLockFilePath();
	Mutex CreateMutex(string name, out bool mtxCreated);
    Mutex OpenMutex(string name);
	EventWaitHandle CreateEvent(string name, bool initialState);
	MemoryMappedFile CreateMemoryMappedFile(string mapName, int capacity);
	ProcessStartInfo CreateProcessStartInfo(string fileName, string arguments);
	void Release();
	IEnumerable<double[]> GetSamples();
}
