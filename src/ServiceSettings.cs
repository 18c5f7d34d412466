/*
 * Parameters for ServiceInstallerBase; new instances default to automatic start and start
 * immediately after install, and DisplayName and Description stay null unless set.
 */
using System.ServiceProcess;

// ReSharper disable once CheckNamespace
public class ServiceSettings
{
    public string Name { get; set; }
    public string DisplayName { get; set; }
    public string Description { get; set; }
    public ServiceStartMode StartMode { get; set; }
    public bool AutoStart { get; set; }

    public ServiceSettings(string name)
    {
        Name = name;
        StartMode = ServiceStartMode.Automatic;
        AutoStart = true;
    }
}
