/*
 * Base for process launchers whose subclasses supply the lookup and the launch. FindProcesses
 * passes MachineName as the user argument and ProcessName as the path, with the flag true when
 * MachineName is null or empty. Any exception is logged and an empty array is returned.
 */
using System;
using System.Diagnostics;

public abstract class ProcessEnumerator : IProcessLauncher
{
    public abstract void StartProcess(ProcessStartInfo startInfo);

    public Process[] FindProcesses(ProcessFilter searchKey)
    {
        try
        {
            var mathUser = string.IsNullOrEmpty(searchKey.MachineName);
            return QueryProcesses(searchKey.MachineName, searchKey.ProcessName, mathUser);
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Ошибка при получении списка процессов");
        }

        return new Process[0];
    }

    protected abstract Process[] QueryProcesses(string aProcessUser, string aProcessPath, bool mathUser);
}
