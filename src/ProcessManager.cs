/*
 * Base class for process launchers whose subclasses supply the actual process query.
 */
using System;
using System.Diagnostics;

// ReSharper disable once CheckNamespace
public abstract class ProcessManager : IProcessLauncher
{

    public abstract void StartProcess(ProcessStartInfo startInfo);

    protected abstract Process[] QueryProcesses(string machineName, string processName,
        bool useOrderBySessionId);

    public Process[] FindProcesses(ProcessFilter processQuery)
    {
        try
        {
            // Processes are ordered by session id only when no machine name is given.
            var useOrderBySessionId = string.IsNullOrEmpty(processQuery.MachineName);
            return QueryProcesses(processQuery.MachineName, processQuery.ProcessName,
                useOrderBySessionId);
        }
        catch (Exception ex)
        {
            // Any failure is logged and an empty array is returned instead.
            LogHost.LogException(ex, "Ошибка при получении списка процессов");
        }

        return new Process[0];
    }
}
