/*
 * Starts a process from its start info and finds processes that match a query.
 */
using System.Diagnostics;

public interface IProcessLauncher
{
    void StartProcess(ProcessStartInfo startInfo);

    Process[] FindProcesses(ProcessQuery query);
}
