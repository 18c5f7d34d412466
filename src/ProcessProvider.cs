using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Провайдер запущенных на ПК процессов
/// </summary>
internal sealed class ProcessProvider : IProcessesProvider
{
    /// <summary>
    /// The returned array holds Process objects that the caller must dispose.
    /// </summary>
    public IReadOnlyCollection<Process> RunningProcesses => Process.GetProcesses();
}
