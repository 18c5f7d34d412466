/*
 * Windows service installer driven by the static ServiceParam, which must be set before the
 * installer is created. The constructor copies the name, texts and start mode onto a
 * ServiceInstaller that runs as LocalSystem. After installation, sc.exe sets the service to
 * restart on failure and, if requested, starts it.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Configuration.Install;
using System.Diagnostics;
using System.ServiceProcess;

// ReSharper disable once CheckNamespace
[RunInstaller(true)]
public abstract class ServiceInstallerBase : Installer
{
    internal static ServiceSettings ServiceParam { get; set; }

    private readonly bool _autoStart;

    protected ServiceInstallerBase()
    {
        InitializeComponent();
        if (ServiceParam == null)
        {
            throw new Gardalor.GardalorException("Не заданы параметры службы, в конструкторе инсталятора.");
        }

        _serviceInstaller.ServiceName = ServiceParam.Name;
        _serviceInstaller.DisplayName = ServiceParam.DisplayName;
        _serviceInstaller.Description = ServiceParam.Description;
        // Overrides the Automatic start type that InitializeComponent set just before.
        _serviceInstaller.StartType = ServiceParam.StartMode;

        // Captured now, so later changes to ServiceParam don't affect this installer.
        _autoStart = ServiceParam.AutoStart;

        // Only on Windows major version 5 does the service depend on HTTPFilter.
        if (Environment.OSVersion.Version.Major == 5)
        {
            _serviceInstaller.ServicesDependedOn = new[] {"HTTPFilter"};
        }
    }

    /// <summary>
    /// Errors are logged rather than rethrown, so a failing sc call does not abort an installation
    /// that already succeeded.
    /// </summary>
    private void AfterInstall(object sender, InstallEventArgs e)
    {
        try
        {
            ChnageFailureServiceSettings();
            if (_autoStart)
            {
                StartService();
            }
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "");
        }
    }

    private static string QuoteArgument(string value)
    {
        // Null becomes an empty quoted string, and inner quotes are escaped: My "Svc" becomes "My
        // \"Svc\"".
        return "\"" + (value ?? string.Empty).Replace("\"", "\\\"") + "\"";
    }

    private void ChnageFailureServiceSettings()
    {
        // In seconds, so the failure count resets after one day; restart/5000 restarts the service
        // 5000 ms after a failure.
        const int RESET_PERIOD = 86400;
        using (var process = new Process
        {
            StartInfo =
            {
                CreateNoWindow = true,
                UseShellExecute = true,
                WindowStyle = ProcessWindowStyle.Minimized,
                FileName = "sc.exe",
                Arguments = $"failure {QuoteArgument(_serviceInstaller.ServiceName)} reset= {RESET_PERIOD} actions= restart/5000"
            }
        })
        {
            process.Start();
            // Waits for sc to finish, so the failure settings are applied before StartService
            // runs.
            process.WaitForExit();
        }
    }

    private void StartService()
    {
        using (var process = new Process
        {
            StartInfo =
            {
                CreateNoWindow = true,
                UseShellExecute = true,
                WindowStyle = ProcessWindowStyle.Minimized,
                FileName = "sc.exe",
                Arguments = $"start {QuoteArgument(_serviceInstaller.ServiceName)}"
            }
        })
        {
            process.Start();
            process.WaitForExit();
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && _components != null)
        {
            _components.Dispose();
        }
        base.Dispose(disposing);
    }


    private IContainer _components = null;
    private ServiceProcessInstaller _serviceProcessInstaller;
    private System.ServiceProcess.ServiceInstaller _serviceInstaller;

    private void InitializeComponent()
    {
        _serviceProcessInstaller = new ServiceProcessInstaller();
        _serviceInstaller = new System.ServiceProcess.ServiceInstaller();
        _serviceProcessInstaller.Account = ServiceAccount.LocalSystem;
        _serviceProcessInstaller.Password = null;
        _serviceProcessInstaller.Username = null;
        _serviceInstaller.StartType = ServiceStartMode.Automatic;
        _serviceInstaller.AfterInstall += AfterInstall;
        Installers.AddRange(new Installer[]
        {
            _serviceProcessInstaller,
            _serviceInstaller,
        });
    }
}
