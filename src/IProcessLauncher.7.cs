/*
 * Starts a process from start info and finds processes matching a filter.
 */
using Gardalor.Analysis;
using System.Diagnostics;

public interface IProcessLauncher
{
    void StartProcess(ProcessStartInfo startInfo);
    Process[] FindProcesses(IProcessFilter filter);
}
