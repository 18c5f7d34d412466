using System.Diagnostics;

public interface IProcessManager
{
    void StartProcess(ProcessStartInfo startInfo);
    Process[] FindProcesses(ProcessQuery query);
}
