using System.Diagnostics;

/// <summary>
/// Defines how to start processes and find them by a query.
/// </summary>
public interface IProcessLauncher
{
    void StartProcess(ProcessStartInfo startInfo);

    Process[] FindProcesses(ProcessQuery query);
}
