/*
 * Describes and installs a Windows service. ServiceSettings holds the name, display name,
 * description, start mode and a start-after-install flag, which default to automatic start and
 * true. ServiceInstallerBase copies the static Settings into a LocalSystem service installer when
 * it is constructed, so Settings must be assigned before any concrete subclass is created. After
 * installation it sets restart-on-failure through sc.exe and, when the flag is set, starts the
 * service the same way.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.ServiceProcess;
using Gardalor;

public class ServiceSettings
{
    public string Name { get; set; }

    public string DisplayName { get; set; }

    public string Description { get; set; }

    public ServiceStartMode StartMode { get; set; }

    public bool StartAfterInstall { get; set; }

    public ServiceSettings(string aName)
    {
        Name = aName;
        StartMode = ServiceStartMode.Automatic;
        StartAfterInstall = true;
    }
}

/// <summary>
/// Инсталятор сервиса
/// </summary>
[RunInstaller(true)]
public abstract class ServiceInstallerBase : Installer
{
    private static ServiceSettings _serviceInfo;
    internal static ServiceSettings Settings
    {
        get { return _serviceInfo; }
        set { _serviceInfo = value; }
    }

    private readonly bool _startImmediately;

    protected ServiceInstallerBase()
    {
        // Components are created first because the lines below overwrite their defaults, StartType
        // included, with the values from Settings.
        InitializeComponent();
        if (Settings == null)
        {
            throw new GardalorException("Не заданы параметры службы, в конструкторе инсталятора.");
        }
        _serviceInstaller.ServiceName = Settings.Name;
        _serviceInstaller.DisplayName = Settings.DisplayName;
        _serviceInstaller.Description = Settings.Description;
        _serviceInstaller.StartType = Settings.StartMode;
        _startImmediately = Settings.StartAfterInstall;
        // On an OS whose major version is 5, the service also depends on the HTTPFilter service.
        if (Environment.OSVersion.Version.Major == 5)
        {
            _serviceInstaller.ServicesDependedOn = new[] { "HTTPFilter" };
        }
    }

    private static string QuoteArgument(string value)
    {
        // Strips embedded quotes and trailing backslashes, then wraps the value in quotes: My Svc\
        // becomes "My Svc", because a trailing backslash would escape the closing quote. Null
        // yields an empty quoted string.
        return "\"" + (value ?? string.Empty).Replace("\"", string.Empty).TrimEnd('\\') + "\"";
    }

    // пытаемся перезапускать сервис при сбоях
    private void SetServiceParameters()
    {
        // The failure count resets after 86400 seconds without failures, and each failure restarts
        // the service after 5000 ms; the call blocks until sc.exe exits.
        using (var process = new Process()
                                {
                                    StartInfo =
                                        {
                                            CreateNoWindow = true,
                                            UseShellExecute = true,
                                            WindowStyle = ProcessWindowStyle.Minimized,
                                            FileName = @"sc.exe",
                                            Arguments = string.Format("failure {0} reset= 86400 actions= restart/5000", QuoteArgument(_serviceInstaller.ServiceName))
                                        }
                                })
        {
            process.Start();
            process.WaitForExit();
        }
    }

    private void StartService()
    {
        using (var process = new Process()
        {
            StartInfo =
            {
                CreateNoWindow = true,
                UseShellExecute = true,
                WindowStyle = ProcessWindowStyle.Minimized,
                FileName = @"sc.exe",
                Arguments = string.Format("start {0}", QuoteArgument(_serviceInstaller.ServiceName))
            }
        })
        {
            process.Start();
            process.WaitForExit();
        }
    }

    private void ServiceInstaller_AfterInstall(object sender, InstallEventArgs e)
    {
        // Failure actions are set before any start attempt, and errors from either sc.exe call are
        // logged rather than leaving the AfterInstall handler.
        try
        {
            SetServiceParameters();
            if (_startImmediately)
            {
                StartService();
            }

        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "");
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Sets the LocalSystem account and the AfterInstall hook; the constructor later replaces the
    /// Automatic start type with Settings.StartMode.
    /// </summary>
    private void InitializeComponent()
    {
        _serviceProcessInstaller =
            new ServiceProcessInstaller();
        _serviceInstaller = new ServiceInstaller();
        //_serviceProcessInstaller
        _serviceProcessInstaller.Account =
            ServiceAccount.LocalSystem;
        _serviceProcessInstaller.Password = null;
        _serviceProcessInstaller.Username = null;
        //_serviceInstaller
        _serviceInstaller.StartType =
            ServiceStartMode.Automatic;
        _serviceInstaller.AfterInstall += ServiceInstaller_AfterInstall;
        //ServiceInstallerBase
        Installers.AddRange(new Installer[] {
                                                        _serviceProcessInstaller,
                                                        _serviceInstaller});
    }

    #endregion

    private IContainer components;
    private ServiceProcessInstaller _serviceProcessInstaller;
    private ServiceInstaller _serviceInstaller;
}
