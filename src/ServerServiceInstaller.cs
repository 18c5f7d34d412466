using System.ComponentModel;

/// <summary>
/// The installer of the server as a Windows service, which DaemonService looks for in the entry
/// assembly; the service's name and start mode come from ServiceInstallerBase.ServiceParam.
/// </summary>
[RunInstaller(true)]
public class ServerServiceInstaller : ServiceInstallerBase
{
}
