/*
 * Starts a separate gateway process, keeps it running and reports its URL. EnsureRunning, called
 * directly or through GetGatewayUrl, serializes launch attempts under lockObject and spaces them
 * by a tick count. It treats a positive port check as the gateway running; otherwise it starts the
 * executable with Base64-encoded settings and waits up to 15 seconds for the port check to pass.
 * NotifyConfigChanged pushes a new common configuration to a running gateway over loopback.
 * Dispose kills every process matching the gateway component name.
 */
using System;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Plugin;
using Gardalor.Util;
using Config = Gardalor.Config;

namespace ActiveDirectoryAuthentication
{
  public class GatewayLauncher : LWvBybBz5mHRyupQIwJ, IDisposable
  {
    private const double StartGatewayIntervalMs = 15000;
    private const double WaitGatewayToRunMs = 15000;
    /// <summary>
    /// Used whenever gatewaySettings.Port is 0, meaning no port was set.
    /// </summary>
    private const int DefaultGatewayPort = 8089;
    private const string gatewayLinkFormat = "http://{0}:{1}";
    private const string localInterfaceToConnectToGateway = "127.0.0.1";

    private readonly GatewaySettings gatewaySettings;
    /// <summary>
    /// Null until the first EnsureRunning call, then the tick count of the last launch attempt; it
    /// is passed by ref to JubMo8kvI2.
    /// </summary>
    private int? lastTryToRunProcessTickCount;
    /// <summary>
    /// Volatile so EnsureRunning can read it without taking the lock; once it is set, EnsureRunning
    /// returns false.
    /// </summary>
    private volatile bool disposed;
    private readonly ProcessRunner processRunner;
    private readonly PortChecker portChecker;
    private readonly GisLogging.ActivityLogger _logger;

    private readonly object lockObject = new object();

    public GatewayLauncher(GatewaySettings gatewaySettings, ProcessRunner processRunner,
      PortChecker portChecker)
    {
      this.processRunner = processRunner;
      this.portChecker = portChecker;
      this.gatewaySettings = gatewaySettings ?? new GatewaySettings();
      _logger = AppLogger.GetLogger("GatewayController");
    }

    public bool EnsureRunning()
    {
      if (disposed)
      {
        return false;
      }

      lock (lockObject)
      {
        bool tryToRunGateway = false;
        // The first call records the current tick and tries at once; later calls try only when
        // JubMo8kvI2 returns true for the 15-second interval.
        if (!lastTryToRunProcessTickCount.HasValue)
        {
          lastTryToRunProcessTickCount = Environment.TickCount;
          tryToRunGateway = true;
        }
        else if (lastTryToRunProcessTickCount.HasValue &&
                 TickTimeHelper.JubMo8kvI2(ref lastTryToRunProcessTickCount,
                   StartGatewayIntervalMs,
                   false))
        {
          tryToRunGateway = true;
        }

        // Returning true here means no launch was attempted, not that the gateway was confirmed
        // running; GetGatewayUrl still builds a URL from it.
        if (!tryToRunGateway)
        {
          //not gateway not running, but interval before trying to run it after previous try has not passed
          return true;
        }

        if (IsGatewayWasRun())
        {
          //gateway running already
          return true;
        }

        try
        {
          var serializedParams = SerializationHelper.TrySerializeBase64(gatewaySettings);
          if (string.IsNullOrEmpty(serializedParams))
          {
            _logger.Error("It was not possible to encode the settings for Gateway");
            return false;
          }

          // For example, this gives "-c -settings <Base64> -serverid <guid> -serverinstance 2 "
          // when this instance's index is 2; a negative index omits the last argument.
          var runParams = BuildDebianRunParameters(serializedParams, VideoServerFacade.ServerId);

          var startInfo = portChecker.CreateProcessStartInfo(
            System.IO.Path.Combine(AppEnvironment.OxsA2qekox(), ComponentNames.GatewayComponentName), runParams);
          processRunner.StartProcess(startInfo);

          try
          {
            // Polls every 100 ms until the port check passes or xHYMlHla6A reports that 15 seconds
            // have passed; either exit, or an error while waiting, leads to the success log and
            // true.
            int start = Environment.TickCount;
            while (true)
            {
              if (IsGatewayWasRun() || TickTimeHelper.xHYMlHla6A(ref start, WaitGatewayToRunMs))
              {
                break;
              }

              ThreadUtils.SleepSmart(100);
            }
          }
          catch (Exception ex)
          {
            _logger.Error(ex, "Could not wait for the appearance of Renlarex Macroscopgateway");
          }

          _logger.Info("Gateway successfully launched");

          return true;
        }
        catch (Exception ex)
        {
          _logger.Error(ex, "Failed to run Macroscopgateway");
        }

        return false;
      }
    }

    public string GetGatewayUrl(string localIpOnEsIfExternalAddress)
    {
      bool gatewayAlreadyRunning = EnsureRunning();

      if (gatewayAlreadyRunning)
      {
        int port = gatewaySettings.Port != 0 ? gatewaySettings.Port : DefaultGatewayPort;

        return string.Format(gatewayLinkFormat, localIpOnEsIfExternalAddress, port);
      }

      return null;
    }

    public void NotifyConfigChanged(Config.CommonConfig savedCommonConfig)
    {
      try
      {
        // Before the gateway passes the port check, there is nothing to notify.
        if (!IsGatewayWasRun())
        {
          //this method will be called after setup, when gateway still not running
          return;
        }

        int port = gatewaySettings.Port != 0 ? gatewaySettings.Port : DefaultGatewayPort;

        var applyUpdatedCommonConfigReques = new GatewayApplyCommonConfigRequest(
          new ServerUrls(string.Format(gatewayLinkFormat, localInterfaceToConnectToGateway, port)),
          savedCommonConfig
        );

        // The call returns an exception instead of throwing it; rethrowing sends it to the catch
        // below, so failures are only logged.
        var ex = ProxyFrameReader.ExecuteServerCommand(applyUpdatedCommonConfigReques);
        if (ex != null)
        {
          throw ex;
        }

        _logger.Info("Gateway successfully notified of a new configuration");
      }
      catch (Exception ex)
      {
        _logger.Error(ex, "Could not notify the Gateway about changing the configuration");
      }
    }

    private string BuildDebianRunParameters(string settings, Guid serverId)
    {
      string runParams = string.Format("-c -settings {0} -serverid {1}", settings, serverId);

      CommandLineArgsProvider tmpRunningMacroscopIndexes = new CommandLineArgsProvider();
      int ourInstanceMacroscopRunningIndex =
        tmpRunningMacroscopIndexes.zxIe1dw1DB();

      if (ourInstanceMacroscopRunningIndex >= 0)
      {
        runParams += string.Format(" -serverinstance {0} ", ourInstanceMacroscopRunningIndex);
      }

      return runParams;
    }

    private bool TryToCloseGatewayProcess()
    {
      try
      {
        bool killed = false;
        foreach (var gatewayProcess in processRunner.FindProcesses(
          new ProcessFilter(ComponentNames.GatewayComponentName)))
        {
          gatewayProcess.Kill();

          // Each matching process is waited on for up to 60 seconds after Kill and then disposed;
          // an exception stops the loop, is logged and yields false.
          const int maximumWaitExitTimeoutMs = 60 * 1000;
          gatewayProcess.WaitForExit(maximumWaitExitTimeoutMs);

          gatewayProcess.Dispose();
          killed = true;
        }

        return killed;
      }
      catch (Exception ex)
      {
        _logger.Error(ex, string.Empty);
        return false;
      }
    }

    public void Dispose()
    {
      if (disposed)
      {
        return;
      }
      // Set before killing processes so that later EnsureRunning calls return false; the result of
      // TryToCloseGatewayProcess is ignored.
      disposed = true;

      TryToCloseGatewayProcess();
    }

    private bool IsGatewayWasRun()
    {
      // Port 0 means not set and selects 8089, as elsewhere.
      var gatewayPort = gatewaySettings.Port != 0 ? gatewaySettings.Port : DefaultGatewayPort;

      // Every caller treats a true result from IsPortAvailable on the resolved port as the gateway
      // running.
      return portChecker.IsPortAvailable(gatewayPort);
    }
  }
}
