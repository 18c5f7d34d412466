/*
 * Maps a mail host string to a service kind, fetches single decoded video frames either live from
 * a camera's real-time channel or from the archive, and writes JSON telemetry entries to named
 * logs. Live frames come from a CPU sync distributor that the frame factory service creates for
 * the channel. Archive frames come from the events reader's nearest-frame search and are rebuilt
 * from the returned JPEG bytes. TelemetryLogger creates all its loggers once in its static
 * constructor, and every logging path ends in WriteEntry, which serializes the entry and puts a
 * comma before it when the log file already exists. API and PTZ actions first pass through
 * ActionRateLimiter, which stores a tick count per identifier and leaves the elapsed-time decision
 * to TimeUtils.RestartIfTimeOver.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Gardalor.Email;

public static partial class MailServiceResolver
{
    /// <summary>
    /// Uses string equality, which is ordinal and case-sensitive, so any host that differs from a
    /// constant in case or whitespace resolves to Other.
    /// </summary>
    public static MailService ParseMailService(string host)
    {
        if (host == GmailHost)
        {
            return MailService.Gmail;
        }
        if (host == YandexHost)
        {
            return MailService.Yandex;
        }
        return MailService.Other;
    }

}


public class FrameRetrievalService : Gardalor.IService, IArchiveFrameLookup
{
    /// <summary>
    /// Source of live channels; TryGetFrame reports false without touching the decoder when this
    /// returns null for the camera.
    /// </summary>
    private readonly global::Gardalor.RealTimeFrameProviding.IRtChannelsProvider _rtChannelsProvider;

    private readonly IFrameFactoryService _frameDecodingService;

    private readonly global::Gardalor.Archiving.IArchiveEventsReader _archiveEventsReader;

    public FrameRetrievalService(global::Gardalor.RealTimeFrameProviding.IRtChannelsProvider rtChannelsProvider, IFrameFactoryService frameDecodingService, global::Gardalor.Archiving.IArchiveEventsReader archiveEventsReader)
    {
        _rtChannelsProvider = rtChannelsProvider;
        _frameDecodingService = frameDecodingService;
        _archiveEventsReader = archiveEventsReader;
    }

    /// <summary>
    /// Builds a request for the original image carrying channel-specific decoding info, and blocks
    /// on the distributor until a header arrives. The caller receives the result of Clone3 rather
    /// than the header itself, because the header and the distributor are both disposed when the
    /// using blocks end. Any exception is logged and turned into false, with frame left null.
    /// </summary>
    public bool TryGetFrame(Guid cameraId, out IDecodedVideoFrame frame)
    {
        frame = null;
        global::Gardalor.RealTimeFrameProviding.RealTimeCameraChannel cameraChannel = _rtChannelsProvider.GetRealTimeCameraChannel(cameraId);
        if (cameraChannel == null)
        {
            return false;
        }
        FrameRequest request = new FrameRequest(Guid.NewGuid(), global::Gardalor.VideoRequiredTypes.OriginalImage, 1);
        request.DecodingOptions.AdditionalDecodingInfo = global::Gardalor.Config.SecChannelExtensions.GetAdditionalDecodingInfo(cameraChannel.ChDef);

        try
        {
            // Both using blocks dispose on every path, including the early false return when the
            // header is not a decoded video frame.
            using (CpuSyncDistributor distributor = _frameDecodingService.CreateCpuSyncDistributor(cameraChannel, global::Gardalor.IpDevices.ChannelStreamTypes.Video, request))
            {
                using (IFrameHeader header = distributor.Acquire(30000))
                {
                    IDecodedVideoFrame decodedFrame = header as IDecodedVideoFrame;
                    if (decodedFrame == null)
                    {
                        return false;
                    }
                    frame = decodedFrame.Clone3();
                    return true;
                }
            }
        }
        catch (Exception error)
        {
            LogHost.LogException(error, $"Error occured while getting frame from realtime for channel {cameraId}. ");
            return false;
        }
    }

    /// <summary>
    /// Runs a single nearest-frame search with direction First and rebuilds the frame from the JPEG
    /// buffer, image value and width; the height and cached index are not used.
    /// </summary>
    public bool TryGetFrameAt(Guid cameraId, DateTime time, out IDecodedVideoFrame frame, out DateTime foundTime)
    {
        frame = null;
        int image;
        int width;
        int height;
        int cachedFrameIdx;
        byte[] jpgBuffer;
        DateTime? dateTime;
        bool found = _archiveEventsReader.FindVideoFrameNearest(cameraId, time, out image, out width, out height, out cachedFrameIdx, out jpgBuffer, out dateTime, global::Gardalor.Archiving.ArchiveFrameSearchDirection.First);
        // Assigned before the found check so the out parameter is always set; a null time from the
        // reader becomes default(DateTime), i.e. DateTime.MinValue.
        foundTime = dateTime.GetValueOrDefault();
        if (!found)
        {
            return false;
        }
        frame = _frameDecodingService.CreateFrameFromBytes(jpgBuffer, image, width);
        return true;
    }

    /// <summary>
    /// Unlike TryGetFrameAt, this accepts a hit only if its timestamp is less than one second from
    /// the requested time, on either side, because Duration makes the difference absolute. It
    /// searches at most three times with a 5-second sleep between tries, so a miss blocks the
    /// calling thread for at least 10 seconds. Example: a request for 12:00:00 that finds
    /// 12:00:01.5 differs by 1.5 s, so it is rejected and retried.
    /// </summary>
    public bool TryFindFrame(Guid cameraId, DateTime time, out IDecodedVideoFrame frame)
    {
        frame = null;
        bool found;
        int attempts = 0;
        int maxAttempts = 3;
        while (true)
        {
            DateTime? frameTime;
            int image;
            int width;
            int height;
            int cachedFrameIdx;
            byte[] jpgBuffer;
            found = _archiveEventsReader.FindVideoFrameNearest(cameraId, time, out image, out width, out height, out cachedFrameIdx, out jpgBuffer, out frameTime, global::Gardalor.Archiving.ArchiveFrameSearchDirection.First);
            if (found)
            {
                // A found result with a null time is treated as DateTime.MinValue, giving a huge
                // difference, so it is rejected.
                if (frameTime.GetValueOrDefault().Subtract(time).Duration() < TimeSpan.FromSeconds(1.0))
                {
                    frame = _frameDecodingService.CreateFrameFromBytes(jpgBuffer, image, width);
                    break;
                }
            }
            attempts++;
            if (attempts >= maxAttempts)
            {
                // found can still be true here when the last search hit a frame outside the
                // one-second window; resetting it keeps the return value in step with frame being
                // null.
                found = false;
                break;
            }
            // Sleeps only between attempts, never after the third.
            Thread.Sleep(TimeSpan.FromSeconds(5.0));
        }
        return found;
    }
}

public static class TelemetryLogger
{
    private const string SystemLogErrorsLogName = "SystemLogErrors";

    private const string SystemInfoLogName = "SystemInfo";

    private const string ClientInfoLogName = "ClientInfo";

    private const string ClientUserActionLogName = "ClientUserAction";

    private const string PtzActionsLogName = "PtzActions";

    private const string ConfiguratorActionLogName = "ConfiguratorUserAction";

    private const string ApiRequestsLogName = "ApiRequests";

    private const string MelneDorPlayerActionsLogName = "MelneDorPlayerUserActions";

    private const string LogPackUtilActionsLogName = "LogPackUtilUserActions";

    private const string LocalArchivePlayerActionsLogName = "LocalArchivePlayerUserActions";

    private const string MultiServerInfoLogName = "MultiServerInfo";

    /// <summary>
    /// Comes from LogHost rather than LoggerFactory and receives the class's own failures; nothing
    /// here gates it on IsSystemLogDisabled.
    /// </summary>
    private static readonly Gardalor.IMcLogger ErrorLogger;

    private static readonly Gardalor.IMcLogger SystemInfoLogger;

    private static readonly Gardalor.IMcLogger MultiServerInfoLogger;

    private static readonly Gardalor.IMcLogger ClientInfoLogger;

    private static readonly Gardalor.IMcLogger ClientUserActionLogger;

    private static readonly Gardalor.IMcLogger PtzActionLogger;

    private static readonly Gardalor.IMcLogger ConfiguratorActionLogger;

    private static readonly Gardalor.IMcLogger ApiRequestLogger;

    private static readonly Gardalor.IMcLogger MelneDorPlayerActionLogger;

    private static readonly Gardalor.IMcLogger LogPackUtilActionLogger;

    private static readonly Gardalor.IMcLogger LocalArchivePlayerActionLogger;

    /// <summary>
    /// Read once at type initialization; WriteEntry checks it again, so every entry path is
    /// suppressed even where a caller does not check.
    /// </summary>
    private static readonly bool IsSystemLogDisabled;

    private static readonly ActionRateLimiter RateLimiter;

    private static readonly Dictionary<string, string> PtzActionNames;

    /// <summary>
    /// RevId of the last config for which multi-server info was queued; a config carrying the same
    /// RevId is skipped.
    /// </summary>
    private static Guid LastMultiServerRevId;

    /// <summary>
    /// ErrorLogger must exist before the disabled check, because that branch writes "System logging
    /// is blocked" through it.
    /// </summary>
    static TelemetryLogger()
    {
        LastMultiServerRevId = Guid.Empty;
        ErrorLogger = LogHost.GetLogger2(SystemLogErrorsLogName);
        RateLimiter = new ActionRateLimiter();
        ClientInfoLogger = LoggerFactory.CreateLogger(ClientInfoLogName);
        SystemInfoLogger = LoggerFactory.CreateLogger(SystemInfoLogName);
        ClientUserActionLogger = LoggerFactory.CreateLogger(ClientUserActionLogName);
        PtzActionLogger = LoggerFactory.CreateLogger(PtzActionsLogName);
        ConfiguratorActionLogger = LoggerFactory.CreateLogger(ConfiguratorActionLogName);
        ApiRequestLogger = LoggerFactory.CreateLogger(ApiRequestsLogName);
        MelneDorPlayerActionLogger = LoggerFactory.CreateLogger(MelneDorPlayerActionsLogName);
        LogPackUtilActionLogger = LoggerFactory.CreateLogger(LogPackUtilActionsLogName);
        LocalArchivePlayerActionLogger = LoggerFactory.CreateLogger(LocalArchivePlayerActionsLogName);
        MultiServerInfoLogger = LoggerFactory.CreateLogger(MultiServerInfoLogName);
        PtzActionNames = CreatePtzActionNames();
        IsSystemLogDisabled = Gardalor.DebugParams.Instance.DebugLoggerParams.DisableSystemLog;
        if (IsSystemLogDisabled)
        {
            ErrorLogger.LogInfo("System logging is blocked");
        }
    }

    /// <summary>
    /// Builds and writes the entry on a long-running task so the caller is not held up; the
    /// disabled check and any failure both happen inside that task.
    /// </summary>
    public static void LogSystemInfo(Gardalor.Config.CommonConfig config, IServerInfoProvider serverInfoGetter, IAppServiceHub platformServicesProvider)
    {

        Gardalor.Util.TaskUtility.TaskLauncher.RunLongRunningTaskAsync(delegate
        {
            try
            {
                if (IsSystemLogDisabled)
                {
                    return;
                }
                WriteEntry(new global::Gardalor.Telemetry.Models.SystemInfo(config, serverInfoGetter, platformServicesProvider), SystemInfoLogger);
            }
            catch (Exception ex)
            {
                LogException(ex, "Unable to log system info");
            }
        });
    }

    public static void LogMultiServerInfo(Gardalor.Config.CommonConfig config)
    {
        if (!ShouldWriteMultiServerInfo(config))
        {
            return;
        }
        // Recorded before the task is launched, so repeated calls with the same revision do not
        // queue duplicates while a write is pending, and a write that fails is not retried for
        // that revision.
        LastMultiServerRevId = config.RevId;
        Gardalor.Util.TaskUtility.TaskLauncher.RunLongRunningTaskAsync(delegate
        {
            try
            {
                WriteEntry(new global::Gardalor.Telemetry.Models.SystemInfo(config), MultiServerInfoLogger);
            }
            catch (Exception ex)
            {
                LogException(ex, "Unable to log multi server info");
            }
        });
    }

    /// <summary>
    /// Runs synchronously on the caller's thread, stamping the entry with the current UTC time.
    /// </summary>
    public static void LogClientInfo(Gardalor.Config.LocalConfig localConfig, Guid computerId, Guid serverId, Dictionary<Gardalor.Config.GridTypes, int> gridsChannels)
    {
        try
        {
            if (IsSystemLogDisabled)
            {
                return;
            }
            WriteEntry(new global::Gardalor.Telemetry.Models.ClientInfo(localConfig, computerId, serverId, gridsChannels, DateTime.UtcNow), ClientInfoLogger);
        }
        catch (Exception ex)
        {
            LogException(ex, "Unable to log client info");
        }
    }

    /// <summary>
    /// Not throttled, unlike API and PTZ actions.
    /// </summary>
    public static void LogClientUserAction(string identifier, params string[] parameters)
    {
        LogAction(ClientUserActionLogger, identifier, parameters);
    }

    public static void LogConfiguratorAction(string identifier, params string[] parameters)
    {
        LogAction(ConfiguratorActionLogger, identifier, parameters);
    }

    public static void LogMelneDorPlayerAction(string identifier, params string[] parameters)
    {
        LogAction(MelneDorPlayerActionLogger, identifier, parameters);
    }

    public static void LogPackUtilAction(string identifier, params string[] parameters)
    {
        LogAction(LogPackUtilActionLogger, identifier, parameters);
    }

    public static void LogLocalArchivePlayerAction(string identifier, params string[] parameters)
    {
        LogAction(LocalArchivePlayerActionLogger, identifier, parameters);
    }

    /// <summary>
    /// Each listed identifier gets a 10- or 30-second window, matched case-sensitively. Every other
    /// identifier gets a zero window, and what a zero window permits is left to
    /// TimeUtils.RestartIfTimeOver.
    /// </summary>
    public static void LogApiRequest(string identifier, params string[] parameters)
    {
        int timeoutSeconds;
        switch (identifier)
        {
            case "HddStatus":
            case "Events":
            case "SpecialArchiveEvents":
            case "HttpExternalCommand":
                timeoutSeconds = 10;
                break;
            case "ArchiveFragments":
            case "HttpSiteVideo":
            case "SiteVideo":
            case "RTSP":
            case "SetOrGetTime":
            case "SendMessage":
            case "SendSound":
                timeoutSeconds = 30;
                break;
            default:
                timeoutSeconds = 0;
                break;
        }
        LogActionWithTimeout(ApiRequestLogger, identifier, TimeSpan.FromSeconds(timeoutSeconds), parameters);
    }

    /// <summary>
    /// Uses a fixed 2-second window keyed by identifier; because several raw names share one label
    /// in PtzActionNames, those names also share one window.
    /// </summary>
    public static void LogPtzAction(string identifier, params string[] parameters)
    {
        LogActionWithTimeout(PtzActionLogger, identifier, TimeSpan.FromSeconds(2.0), parameters);
    }

    /// <summary>
    /// The lookup uses the dictionary's default case-sensitive comparer, so unknown names are
    /// dropped silently. A null name makes ContainsKey throw ArgumentNullException, which is caught
    /// and logged.
    /// </summary>
    public static void LogPtzActionByName(string actionName)
    {
        try
        {
            if (!PtzActionNames.ContainsKey(actionName))
            {
                return;
            }
            LogPtzAction(PtzActionNames[actionName]);
        }
        catch (Exception ex)
        {
            LogException(ex, "Unable to log ptz action");
        }
    }

    public static void LogException(Exception exception, string message)
    {
        ErrorLogger.LogException(exception, message);
    }

    public static void LogError(string message)
    {
        ErrorLogger.LogError(message);
    }

    /// <summary>
    /// Records the monitor count and grid type as the action's parameters; a missing
    /// place-to-monitor map counts as 0 monitors.
    /// </summary>
    public static void LogVideowallAction(string identifier, Gardalor.ClientServer.Videowall.VideowallConfig config)
    {
        if (config == null)
        {
            LogError($"Unable to log videowall action {identifier}. Videowall config is null");
            return;
        }
        int count = config.PlaceToMonitorsMap?.Count ?? 0;
        string monitorCount = count.ToString();
        string gridType = config.VideowallGridType.ToString();
        LogClientUserAction(identifier, monitorCount, gridType);
    }

    /// <summary>
    /// Common sink for every action log; serialization and write errors are logged to the error log
    /// instead of propagating.
    /// </summary>
    private static void LogAction(Gardalor.IMcLogger logger, string identifier, params string[] parameters)
    {
        try
        {
            if (IsSystemLogDisabled)
            {
                return;
            }
            WriteEntry(new global::Gardalor.Telemetry.Models.ActionInfo(identifier, DateTime.UtcNow, parameters), logger);
        }
        catch (Exception ex)
        {
            LogException(ex, $"Unable to write action with identifier {identifier}");
        }
    }

    /// <summary>
    /// The limiter is consulted before LogAction's disabled check, so a throttle slot is still
    /// consumed while logging is disabled.
    /// </summary>
    private static void LogActionWithTimeout(Gardalor.IMcLogger logger, string identifier, TimeSpan timeout, params string[] parameters)
    {
        try
        {
            if (RateLimiter.TryAcquire(identifier, timeout))
            {
                LogAction(logger, identifier, parameters);
            }
        }
        catch (Exception ex)
        {
            LogException(ex, $"Unable to log action {identifier} with timeout");
        }
    }

    /// <summary>
    /// The first entry in a file is written as bare JSON and each later one starts with a comma and
    /// a newline, so the file accumulates a comma-separated run of objects.
    /// </summary>
    private static void WriteEntry(object entry, Gardalor.IMcLogger logger)
    {
        if (IsSystemLogDisabled)
        {
            return;
        }
        string json = JsonConverter.SerializeObjWithoutNullProperties(entry);
        // Existence is checked per entry against LoggerFactory's path for the logger's name; a
        // file that exists but is empty still gets the comma prefix.
        string line = (LogFileExists(logger.Name) ? ("," + Environment.NewLine + json) : json);
        logger.LogInfo(line);
    }

    private static bool LogFileExists(string logName)
    {
        string path = LoggerFactory.GetLogFilePath(logName);
        return System.IO.File.Exists(path);
    }

    /// <summary>
    /// startmove and move both map to "PTZ Move", and zoom and startzoom both map to "PTZ Zoom", so
    /// each pair logs under one identifier and shares one rate-limit key.
    /// </summary>
    private static Dictionary<string, string> CreatePtzActionNames()
    {
        return new Dictionary<string, string>
        {
            {
                "startmove",
                "PTZ Move"
            },
            {
                "startchangefocus",
                "PTZ Focus"
            },
            {
                "gotopreset",
                "PTZ GoToPreset"
            },
            {
                "gohome",
                "PTZ GoHome"
            },
            {
                "setautofocus",
                "PTZ AutoFocus"
            },
            {
                "moveto",
                "PTZ MoveTo"
            },
            {
                "move",
                "PTZ Move"
            },
            {
                "zoom",
                "PTZ Zoom"
            },
            {
                "startzoom",
                "PTZ Zoom"
            }
        };
    }

    /// <summary>
    /// Returns false when logging is disabled or the config is null; otherwise it returns true only
    /// when the RevId differs from the last one recorded.
    /// </summary>
    private static bool ShouldWriteMultiServerInfo(Gardalor.Config.CommonConfig multiServerConfig)
    {
        if (IsSystemLogDisabled)
        {
            return false;
        }
        if (multiServerConfig == null)
        {
            return false;
        }
        return multiServerConfig.RevId != LastMultiServerRevId;
    }
}

/// <summary>
/// Keeps one Environment.TickCount value per key; TickCount is an int millisecond counter that
/// wraps around after about 24.9 days.
/// </summary>
internal class ActionRateLimiter
{
    private readonly System.Collections.Concurrent.ConcurrentDictionary<string, int> _lastActionTicks;
    public ActionRateLimiter()
    {
        _lastActionTicks = new System.Collections.Concurrent.ConcurrentDictionary<string, int>();
    }

    /// <summary>
    /// The first call for a key stores the current tick and returns true at once. Later calls pass
    /// the stored tick by reference to RestartIfTimeOver and return its verdict.
    /// </summary>
    public bool TryAcquire(string key, System.TimeSpan timeout)
    {
        if (!_lastActionTicks.ContainsKey(key))
        {
            _lastActionTicks.TryAdd(key, Environment.TickCount);
            return true;
        }
        double totalMilliseconds = timeout.TotalMilliseconds;
        int value = _lastActionTicks[key];
        bool result = TimeUtils.RestartIfTimeOver(ref value, totalMilliseconds);
        // Writes back whatever RestartIfTimeOver left in value, so when the stored tick changes is
        // decided entirely by that helper.
        _lastActionTicks[key] = value;
        return result;
    }
}
