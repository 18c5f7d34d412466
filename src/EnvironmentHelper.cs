/*
 * Answers environment questions: whether the OS is supported, where the running program lives,
 * which app-data folders to use, and what a registry value holds. IsGuardEnabled returns false as
 * shown, so both folder methods use the system special folders.
 */
using System;
using Microsoft.Win32;

// ReSharper disable once CheckNamespace
public static class EnvironmentHelper
{
    public static bool IsGuardEnabled()
    {
        return false;
    }

    public static bool IsSupportedOs()
    {
        return OperatingSystemExtensions.IsSupported(Environment.OSVersion);
    }

    /// <summary>
    /// Uses the WinForms executable path when there is no managed entry assembly.
    /// </summary>
    public static string GetExecutablePath()
    {
        // Under a service host (mono-service) the process's exe is the host's, not this program's.
        return System.Reflection.Assembly.GetEntryAssembly()?.Location ?? System.Windows.Forms.Application.ExecutablePath;
    }


    public static string GetCommonAppDataPath()
    {
        if (IsGuardEnabled())
            return AppEnvironment.ExecutableDirectory;

        return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
    }

    public static string GetLocalAppDataPath()
    {
        if (IsGuardEnabled())
            return AppEnvironment.ExecutableDirectory;
        
        return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
    }

    public static object ReadRegistryValue(string keyName, string valueName, object defaultValue)
    {
        // Registry.GetValue gives null when the key is missing and defaultValue when only the
        // value is missing; the result is then turned into a string, so a non-string default comes
        // back as its ToString text.
        var temp = Registry.GetValue(keyName, valueName, defaultValue);
        return temp?.ToString();
    }
}
