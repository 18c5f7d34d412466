/*
 * Starts a process from a ProcessStartInfo and finds running processes through a filter.
 */
using System.Diagnostics;

public interface IProcessLauncher {
    void StartProcess(ProcessStartInfo startInfo);

    Process[] FindProcesses(IProcessFilter filter);
}
