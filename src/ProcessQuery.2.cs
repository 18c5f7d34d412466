// ReSharper disable once CheckNamespace
public struct ProcessQuery
{
    public string ProcessName { get; private set; }
    public string MachineName { get; private set; }

    /// <summary>
    /// Uses AppEnvironment.ExecutableDirectory as MachineName, so a FindProcesses call with this
    /// query gets no session-id ordering.
    /// </summary>
    public ProcessQuery(string processName) 
        : this(processName, AppEnvironment.ExecutableDirectory)
    {
    }

    public ProcessQuery(string processName, string machineName)
    {
        ProcessName = processName;
        MachineName = machineName;
    }
}
