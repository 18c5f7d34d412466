using System;
using System.Runtime.InteropServices;

/// <summary>
/// What the code asks about the platform it runs on: the operating system, the runtime, the
/// executable's path and registry values.
/// </summary>
internal static class PlatformDetector
{
    public static bool IsWindows()
    {
        return Environment.OSVersion.IsWindows();
    }

    public static bool IsLinux()
    {
        return Environment.OSVersion.IsUnix();
    }

    public static bool IsMono()
    {
        return Type.GetType("Mono.Runtime") != null;
    }

    public static bool IsNetCore()
    {
        return RuntimeInformation.FrameworkDescription.StartsWith(".NET Core", StringComparison.OrdinalIgnoreCase);
    }

    public static string GetExecutablePath()
    {
        return EnvironmentHelper.GetExecutablePath();
    }

    public static object GetRegistryValue(string keyName, string valueName, object defaultValue)
    {
        return EnvironmentHelper.ReadRegistryValue(keyName, valueName, defaultValue);
    }
}
