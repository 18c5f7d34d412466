using System;
using Gardalor;

/// <summary>
/// A set of log files under one name prefix (errors, info, debug) that the host hands to plugins
/// and camera drivers (PluginHost.GetLogManager, GetCamerasLogManager).
/// </summary>
public interface IMcLogMgr
{
    void LogInfo(string info);

    void LogException(Exception e, string info);

    void LogError(string info);

    void LogDebug(string info);

    void LogDebugException(string info);

    void LogDebugException(Exception e, string info);

    void CreateLogger(string name, string pattern);

    void CreateLogger(string name);

    IMcLogger GetLogger(string name);
}
