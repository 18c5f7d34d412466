/*
 * Starts, watches and stops an external gateway process and tells it about configuration changes.
 * EnsureGatewayStarted is the entry point: it limits launch attempts, checks whether the gateway
 * already answers on its port, and otherwise launches it with serialized settings and polls until
 * it appears. GetConfigValue and NotifyConfigChanged both compute the gateway's port with the same
 * fallback. Dispose marks the controller unusable and kills every process matching the gateway
 * name.
 */
using System;
using System.IO;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Util;

public class GatewayController : IDisposable, IConfigWatcher
{
    private readonly GatewaySettings _settings;

    private const int DefaultPort = 8089;

    /// <summary>
    /// Used both as the minimum gap between launch attempts and as the longest wait for a launched
    /// process to appear.
    /// </summary>
    private const int StartTimeoutMs = 15000; // ждем максимально столько вермени пока gw стартанет

    /// <summary>
    /// Null until the first call to EnsureGatewayStarted, then holds the TickCount of the last
    /// launch attempt.
    /// </summary>
    private int? _lastStartAttempt;

    /// <summary>
    /// Volatile because EnsureGatewayStarted reads it outside the lock while Dispose may set it
    /// from another thread.
    /// </summary>
    private volatile bool _disposed;

    private readonly ProcessLauncher _processLauncher;

    private readonly IApplicationContext _appContext;

    private readonly IMcLogger _logger;

    /// <summary>
    /// Serializes launch attempts so two callers cannot start two gateway processes at once.
    /// </summary>
    private readonly object _syncRoot = new object();

    public GatewayController(GatewaySettings settings, ProcessLauncher processLauncher, IApplicationContext appContext)
    {
        _processLauncher = processLauncher;
        _appContext = appContext;
        // A null settings argument falls back to a default instance, so later code never
        // null-checks _settings.
        _settings = settings ?? new GatewaySettings();

        _logger = ErrorLogger.GetLogger("GatewayController");
    }

    public bool EnsureGatewayStarted()
    {
        if (_disposed)
        {
            return false;
        }

        lock (_syncRoot)
        {
            var shouldStart = false;

            // The first call always tries to start. Later calls try again only once
            // FrameRateLimits.IsElapsed reports that the timeout has passed since the last
            // attempt.
            if (_lastStartAttempt == null)
            {
                _lastStartAttempt = Environment.TickCount;
                shouldStart = true;
            }
            else if (FrameRateLimits.IsElapsed(ref _lastStartAttempt,
                         StartTimeoutMs, false)
            )
            {
                shouldStart = true;
            }

            // Inside the throttle window the method reports success without checking, treating the
            // earlier attempt as still in progress.
            if (!shouldStart)
            {
                return true;
            }

            if (IsGatewayRunning())
            {
                return true;
            }

            try
            {
                var serializedSettings = SerializationHelper.TrySerializeBase64(_settings);

                if (String.IsNullOrEmpty(serializedSettings))
                {
                    _logger.LogError("Неудалось закодировать настройки для Gateway");
                    return false;
                }

                // For example this yields "-c -settings <base64> -serverid <guid>", plus "
                // -serverinstance 2 " when the instance number is 2.
                var args = BuildArguments(serializedSettings, VideoServerFacade.ServerId);

                var sinfo = _appContext.CreateProcessStartInfo(
                    Path.Combine(AppEnvironment.ExecutableDirectory, ProductNames.GatewayName), args);
                _processLauncher.StartProcess(sinfo);

                try
                {
                    var dt = Environment.TickCount;

                    // Polls every 100 ms until the gateway answers on its port or StartTimeoutMs
                    // has passed.
                    while (true)
                    {
                        if (IsGatewayRunning() ||
                            FrameRateLimits.IsElapsed(ref dt,
                                StartTimeoutMs))
                        {
                            break;
                        }

                        ThreadUtils.SleepSmart(100);
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex, "Не удалось дождаться появления мютекса BrirarelGateway");
                }

                _logger.LogInfo("Gateway успешно запущен");
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex, "Не удалось запустить BrirarelGateway");
            }

            return false;
        }
    }

    public string GetConfigValue(string host)
    {
        if (EnsureGatewayStarted())
        {
            return $"http://{host}:{(_settings.Port != 0 ? _settings.Port : DefaultPort)}";
        }
        return null;
    }

    public void NotifyConfigChanged(CommonConfig commonConfig)
    {
        try
        {
            // A gateway that is not running is not notified and is not started.
            var canNotify = IsGatewayRunning();

            if (!canNotify)
            {
                return;
            }

            var port = _settings.Port != 0 ? _settings.Port : DefaultPort;
            var ex =
                ServerCommandExecutor.ExecuteServerCommand(
                    new GatewayApplyCommonConfigRequest(new ServerUrls($"http://{"127.0.0.1"}:{port}"), commonConfig));
            if (ex != null)
            {
                // The executor returns the error rather than throwing it. Rethrowing routes it to
                // the catch below, so this method never throws.
                throw ex;
            }

            _logger.LogInfo("Gateway успешно уведомлен о новой конфигурации");
        }
        catch (Exception ex)
        {
            _logger.LogException(ex, "Не удалось уведомить gateway о смене конфигурации");
        }
    }

    private string BuildArguments(string serializedSettings, Guid serverId)
    {
        var res = String.Format("-c -settings {0} -serverid {1}", serializedSettings, serverId);

        var serverInstance = new ServerInstanceInfo().InstanceNumber;
        // A negative instance number leaves the argument out.
        if (serverInstance >= 0)
        {
            res += String.Format(" -serverinstance {0} ", serverInstance);
        }
        return res;
    }

    private bool KillGatewayProcesses()
    {
        try
        {
            var res = false;
            // Each matching process is killed and then waited on for up to 60 s. The method
            // returns true only if at least one process was found.
            foreach (var proc in _processLauncher.GetProcesses(new ProcessNameFilter(ProductNames.GatewayName)))
            {
                proc.Kill();
                proc.WaitForExit(60000);
                proc.Dispose();
                res = true;
            }
            return res;
        }
        catch (Exception ex)
        {
            _logger.LogException(ex, String.Empty);
            return false;
        }
    }

    public void Dispose()
    {
        // Repeated calls do nothing. After the flag is set, EnsureGatewayStarted returns false.
        if (_disposed) return;
        _disposed = true;
        KillGatewayProcesses();
    }

    private bool IsGatewayRunning()
    {
        // Applies the same port fallback as GetConfigValue, so "running" means something answers
        // on port 8089 when Port is 0.
        return _appContext.IsGatewayRunning(_settings.Port != 0 ? _settings.Port : DefaultPort);
    }
}
