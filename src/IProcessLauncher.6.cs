/*
 * Starts an OS process from a ProcessStartInfo and finds running processes that match a query.
 */
using System.Diagnostics;

public interface IProcessLauncher
{
    void StartProcess(ProcessStartInfo startInfo);

    Process[] FindProcesses(ProcessQuery query);
}
