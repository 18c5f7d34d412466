/*
 * Lists the local machine's running processes by returning the array from Process.GetProcesses.
 */
#region

using System.Collections.Generic;
using System.Diagnostics;
using Gardalor.Util;

#endregion

internal sealed class ProcessProvider : IUtils
{
    #region Implementation of IUtils

    public IReadOnlyCollection<Process> GetRunningProcesses()
    {
        return Process.GetProcesses();
    }

    #endregion
}
