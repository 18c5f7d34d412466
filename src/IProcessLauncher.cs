/*
 * Starts processes from start info and returns the processes that match a filter.
 */
using System.Diagnostics;

public interface IProcessLauncher
{
	void StartProcess(ProcessStartInfo startInfo);
	Process[] GetProcesses(ProcessFilter filter);
}
