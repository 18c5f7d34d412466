/*
 * Writes telemetry as JSON records into separate per-category log files: system and multi-server
 * info, client info, user actions of several applications, PTZ actions and API requests. Errors go
 * to a separate error logger. The static constructor creates every logger once and reads the
 * blocking flag once. Throttled entries pass through LogActionWithTimeout, which asks the shared
 * ActionThrottle. LogActionInfo wraps the data in an ActionInfo with a UTC time, and LogInfo
 * serializes the record and writes it. Most failures are caught and sent to the error logger
 * rather than thrown to callers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Gardalor;
using Gardalor.Config;
using Gardalor.ClientServer.RemoteClientControl;
using Gardalor.ClientServer.Videowall;
using Gardalor.Telemetry.Models;
using Newtonsoft.Json;
using Gardalor.Util.TaskUtility;
using GridInfo = Gardalor.Telemetry.Models.GridInfo;

public static class TelemetryLog
{
    /// <summary>
    /// Apart from the error log name, which goes to LogHost, each name here serves as both the
    /// logger name and the base of its file name under Logs_System.
    /// </summary>
    private const string _LogErrorsName = "SystemLogErrors";
    private const string _SystemInfoLogName = "SystemInfo";
    private const string _ClientInfoLogName = "ClientInfo";
    private const string _UserActionLogName = "ClientUserAction";
    private const string _PtzActionLogName = "PtzActions";
    private const string ConfiguratorActionLogName = "ConfiguratorUserAction";
    private const string _ApiRequestsLogName = "ApiRequests";
    private const string MacroscopPlayerActionsLogName = 
        "MacroscopPlayerUserActions";
    private const string _LogPackUtilUserActionLogName = "LogPackUtilUserActions";
    private const string _LocalArchivePlayerUserActionsLogName = "LocalArchivePlayerUserActions";
    private const string _MultiServerInfoName = "MultiServerInfo";
    
    private static readonly IMcLogger _errorLogger;
    private static readonly IMcLogger _systemInfoLogger;
    private static readonly IMcLogger _clientInfoLogger;
    private static readonly IMcLogger _userActionsLogger;
    private static readonly IMcLogger _ptzActionLogger;
    private static readonly IMcLogger ConfiguratorActionLogger;
    private static readonly IMcLogger _apiRequestsLogger;
    private static readonly IMcLogger MacroscopPlayerActionLogger;
    private static readonly IMcLogger _logPackUtilUserActionLogger;
    private static readonly IMcLogger _localArchivePlayerActionLogger;
    private static readonly IMcLogger _MultiServerInfoLogger;
    /// <summary>
    /// Read once from the debug parameters. When it is set, every info and action write returns
    /// early, while error and exception entries still go through.
    /// </summary>
    private static readonly bool _isSystemLoggingBlocked;
    /// <summary>
    /// One throttle serves both API request and PTZ identifiers, so timing is tracked per
    /// identifier string across both categories.
    /// </summary>
    private static readonly ActionThrottle _actionsTimeouts;
    private static readonly Dictionary<string, string> _ptzActions;
    /// <summary>
    /// Revision of the last config handed to the multi-server log. Only LogMultiServerInfo changes
    /// it.
    /// </summary>
    private static Guid _lastMultiServerInfoLogRevId = Guid.Empty;

    static TelemetryLog()
    {
        _errorLogger = LogHost.GetLogger2(_LogErrorsName);
        _actionsTimeouts = new ActionThrottle();

        _systemInfoLogger = LoggerFactory.CreateLogger(_SystemInfoLogName);
        _clientInfoLogger = LoggerFactory.CreateLogger(_ClientInfoLogName);
        _userActionsLogger = LoggerFactory.CreateLogger(_UserActionLogName);
        _ptzActionLogger = LoggerFactory.CreateLogger(_PtzActionLogName);
        ConfiguratorActionLogger =
            LoggerFactory.CreateLogger(ConfiguratorActionLogName);
        _apiRequestsLogger = LoggerFactory.CreateLogger(_ApiRequestsLogName);
        MacroscopPlayerActionLogger =
            LoggerFactory.CreateLogger(MacroscopPlayerActionsLogName);
        _logPackUtilUserActionLogger = LoggerFactory.CreateLogger(_LogPackUtilUserActionLogName);
        _localArchivePlayerActionLogger = LoggerFactory.CreateLogger(_LocalArchivePlayerUserActionsLogName);
        _MultiServerInfoLogger = LoggerFactory.CreateLogger(_MultiServerInfoName);
        _ptzActions = CreatePtzActions();

        // The flag is read after all loggers exist, so the notice below can go to the error log.
        _isSystemLoggingBlocked = DebugParams.Instance.DebugLoggerParams.DisableSystemLog;
        if (_isSystemLoggingBlocked)
        {
            _errorLogger.LogInfo("System logging is blocked");
        }
    }

    public static void LogSystemInfo(CommonConfig config, 
        IServerInfoResolver serverInfoGetter, IServiceFactoryHub
        platformServicesProvider)
    {
        // The work runs on a long-running task, so the caller returns at once. Exceptions are
        // logged from inside the task, and the blocking flag is checked there as well.
        TaskLauncher.RunLongRunningTaskAsync(() =>
        {
            try
            {
                if (_isSystemLoggingBlocked)
                    return;

                var systemInfo =
                    new SystemInfo(config, serverInfoGetter, platformServicesProvider);
                LogInfo(systemInfo, _systemInfoLogger);
            }
            catch (Exception exc)
            {
                LogException(exc, "Unable to log system info");
            }
        }, "Exception during task execution");
    }

    public static void LogMultiServerInfo(CommonConfig config)
    {
        if (!ShouldWriteMultiServerInfo(config))
            return;

        // The revision is recorded before the task starts, so a later call with the same revision
        // is skipped even if this task fails.
        _lastMultiServerInfoLogRevId = config.RevId;

        TaskLauncher.RunLongRunningTaskAsync(
            () =>
            {
                try
                {
                    var systemInfo =
                        new SystemInfo(config);
                    LogInfo(systemInfo, _MultiServerInfoLogger);
                }
                catch (Exception exc)
                {
                    LogException(exc, "Unable to log multi server info");
                }
            }, "Exception during task execution");
    }
    
    public static void LogClientInfo(LocalConfig localConfig, Guid computerId, 
        Guid serverId, List<ViewInfo> viewInfos, 
        IEnvironmentInfo platformEnvironmentService)
    {
        // This runs synchronously on the caller's thread, unlike the system and multi-server info
        // paths.
        try
        {
            if (_isSystemLoggingBlocked)
            {
                return;
            }

            List<GridInfo> gridInfos = new List<GridInfo>();

            // A null viewInfos list throws here and ends in the catch below.
            foreach (var viewInfo in viewInfos)
            {
                // The count recorded is simply the number of entries in GridCells.
                int nonEmptyWindowCount = viewInfo.GridCells.Count;
                var gridInfo = new GridInfo(viewInfo.GridType, 
                    nonEmptyWindowCount);
                gridInfos.Add(gridInfo);
            }

            var clientInfo = new Gardalor.Telemetry.Models.ClientInfo(localConfig, computerId, serverId,
                gridInfos, DateTime.UtcNow, platformEnvironmentService);
            LogInfo(clientInfo, _clientInfoLogger);
        }
        catch (Exception exc)
        {
            LogException(exc, "Unable to log client info");
        }
    }

    /// <summary>
    /// These per-application methods only choose the logger and go straight to LogActionInfo
    /// without throttling.
    /// </summary>
    public static void LogClientUserAction(string identifier, params string[] parameters)
    {
        LogActionInfo(_userActionsLogger, identifier,
            parameters);
    }

    public static void LogConfiguratorAction(string identifier, params string[] parameters)
    {
        LogActionInfo(ConfiguratorActionLogger, identifier,
            parameters);
    }

    public static void LogMacroscopPlayerAction(string identifier, params string[] parameters)
    {
        LogActionInfo(MacroscopPlayerActionLogger, identifier,
            parameters);
    }

    public static void LogPackUtilAction(string identifier, params string[] parameters)
    {
        LogActionInfo(_logPackUtilUserActionLogger, identifier,
            parameters);
    }

    public static void LogLocalArchivePlayerAction(string identifier, params string[] parameters)
    {
        LogActionInfo(_localArchivePlayerActionLogger, identifier,
            parameters);
    }

    public static void LogApiRequest(string identifier, params string[] parameters)
    {
        // Frequent request kinds get a minimum interval per identifier: "Events" uses 10 seconds
        // and "RTSP" uses 30. Unlisted identifiers pass a zero timeout to the throttle.
        int minSecondsBetweenLogRecords;
        switch (identifier)
        {
            case "HddStatus":
            case "Events":
            case "SpecialArchiveEvents":
            case "HttpExternalCommand":
                minSecondsBetweenLogRecords = 10;
                break;
            case "ArchiveFragments":
            case "HttpSiteVideo":
            case "SiteVideo":
            case "RTSP":
            case "SetOrGetTime":
            case "SendMessage":
            case "SendSound":
                minSecondsBetweenLogRecords = 30;
                break;
            default:
                minSecondsBetweenLogRecords = 0;
                break;
        }
        LogActionWithTimeout(_apiRequestsLogger, 
            identifier,
            TimeSpan.FromSeconds(minSecondsBetweenLogRecords),
            parameters);
    }


    public static void LogPtzActionThrottled(string identifier, 
        params string[] parameters)
    {
        // PTZ entries use a fixed two-second interval per identifier.
        LogActionWithTimeout(_ptzActionLogger, identifier, 
            TimeSpan.FromSeconds(2), parameters);
    }

    /// <summary>
    /// Only log ptz action with predefined names
    /// </summary>
    public static void LogPtzAction(string actionName)
    {
        try
        {
            // The lookup is case-sensitive, and unknown names are dropped silently. "move" and
            // "startmove" both map to "PTZ Move", and "zoom" and "startzoom" both map to "PTZ
            // Zoom", so each pair shares one throttle entry.
            if (!_ptzActions.ContainsKey(actionName))
                return;
            LogPtzActionThrottled(_ptzActions[actionName]);
        }
        catch (Exception err)
        {
            LogException(err, "Unable to log ptz action");
        }
    }

    /// <summary>
    /// Error paths write straight to the error logger without checking the blocking flag.
    /// </summary>
    public static void LogException(Exception exception, string name)
    {
        _errorLogger.LogException(exception, name);
    }

    public static void LogError(string error)
    {
        _errorLogger.LogError(error);
    }

    public static void LogVideowallAction(string action, 
        VideowallConfig config)
    {
        if (config == null)
        {
            LogError($"Unable to log videowall action {action}. " +
                "Videowall config is null");
            return;
        }

        // A missing monitor map counts as zero monitors.
        var monitorsCount = config.PlaceToMonitorsMap?.Count ?? 0;

        var monitorsCountString = monitorsCount.ToString();
        var gridTypeString = config.VideowallGridType.ToString();
        // Recorded as a client user action whose parameters are the monitor count, such as "4",
        // and the grid type's ToString text.
        LogClientUserAction(action, monitorsCountString, gridTypeString);
    }

    private static void LogActionWithTimeout(IMcLogger logger, string identifier,
        TimeSpan timeout, params string[] parameters)
    {
        try
        {
            // A call rejected by the throttle is not written at all.
            if (_actionsTimeouts.IsActionAllowed(identifier, timeout))
                LogActionInfo(logger, identifier, parameters);
        }
        catch (Exception exc)
        {
            LogException(exc, "Unable to log action " + identifier + 
                " with timeout");
        }
    }

    private static void LogActionInfo(IMcLogger logger, string identifier,
        params string[] parameters)
    {
        try
        {
            if (_isSystemLoggingBlocked)
            {
                return;
            }

            // The timestamp is taken in UTC when the entry is built.
            ActionInfo actionInfo = new ActionInfo(identifier, DateTime.UtcNow,
                parameters);

            LogInfo(actionInfo, logger);
        }
        catch (Exception exc)
        {
            LogException(exc, "Unable to write action with identifier " +
                identifier);
        }
    }

    private static void LogInfo(object info, IMcLogger logger)
    {
        // Repeats the blocking check so that every path reaching the writer honours it.
        if (_isSystemLoggingBlocked)
            return;

        string result = JsonHelper.SerializeObjWithoutNullProperties(info);

        string writeString;
        // If the target file already exists, the record is prefixed with a comma and a newline, so
        // the file holds JSON objects separated by commas. The first write gives {...}, and the
        // next gives ,{...} on a new line.
        if (NeedToAddCommaToJsonCollection(logger.Name))
        {
            var comma = ",";
            writeString = comma + Environment.NewLine + result;
        }
        else
        {
            writeString = result;
        }

        logger.LogInfo(writeString);
    }

    private static bool NeedToAddCommaToJsonCollection(string loggerName)
    {
        string fullLogName = LoggerFactory.GetLogFilePath(loggerName);
        // A missing file means this is its first record, so no comma is written.
        return File.Exists(fullLogName);
    }

    private static Dictionary<string, string> CreatePtzActions()
    {
        // Keys are the lowercase action names that LogPtzAction accepts. Values are the
        // identifiers that get written and throttled.
        Dictionary<string, string> actions = new Dictionary<string, string>()
        {
            {"startmove", "PTZ Move" },
            {"startchangefocus", "PTZ Focus" },
            {"gotopreset", "PTZ GoToPreset"},
            {"gohome", "PTZ GoHome" },
            {"setautofocus", "PTZ AutoFocus" },
            {"moveto", "PTZ MoveTo" },
            {"move", "PTZ Move" },
            {"zoom", "PTZ Zoom" },
            {"startzoom", "PTZ Zoom" }
        };
        return actions;
    }

    private static bool ShouldWriteMultiServerInfo(CommonConfig multiServerConfig)
    {
        // Blocked logging and a null config both suppress the write. Otherwise the write happens
        // only when the revision differs from the last one recorded.
        if (_isSystemLoggingBlocked)
        {
            return false;
        }

        if (multiServerConfig == null)
        {
            return false;
        }

        return multiServerConfig.RevId != _lastMultiServerInfoLogRevId;
    }
}
