/*
 * Starts a process from ProcessStartInfo and finds processes that match a name filter.
 */
using System.Diagnostics;

public interface IProcessLauncher {
	void StartProcess(ProcessStartInfo startInfo);
	Process[] FindProcesses(ProcessNameFilter filter);
}
