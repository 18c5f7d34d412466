using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Gives the processes running on this machine.
/// </summary>
internal interface IProcessesProvider
{
    IReadOnlyCollection<Process> RunningProcesses { get; }
}
