/*
 * Declares starting a process and listing running processes that match a filter.
 */
using System.Diagnostics;

public interface ProcessLauncher
{
	void StartProcess( ProcessStartInfo startInfo );
	Process[] GetRunningProcesses( ProcessFilter filter );
}
