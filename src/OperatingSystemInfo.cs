/*
 * Records once, at construction, the operating system family and whether a licence file exists,
 * and exposes both through getters.
 */
using System;
using System.ServiceProcess;
using Gardalor;

internal class OperatingSystemInfo : EventContext
{
    private readonly OSType _osType;

    private readonly bool _flagEnabled;

    public OSType GetOsType()
    {
        return _osType;
    }

    public bool GetFlagEnabled()
    {
        return _flagEnabled;
    }

    public OperatingSystemInfo()
    {
        if (OperatingSystemExtensions.IsWindows(Environment.OSVersion))
        {
            _osType = OSType.Windows;
        }
        // Linux wins if both checks match. If neither matches, _osType keeps the enum's default
        // value.
        if (OperatingSystemExtensions.IsUnix(Environment.OSVersion))
        {
            _osType = OSType.Linux;
        }
        _flagEnabled = AppEnvironment.LicenceFileExists;
    }
}
