/*
 * Starts a process from start info and finds processes that match a filter.
 */
using System.Diagnostics;

public interface IProcessLauncher
{
    void StartProcess(ProcessStartInfo startInfo);

    Process[] FindProcesses(ProcessFilter filter);
}
