/*
 * Works out facts about the running program that the rest of the code reads: the executable's
 * path, directory and name, whether it runs under a test runner, and licence state. The path, the
 * name, the test-host check and the licence-file check are computed on first read and kept in
 * static fields. Under a test host the path comes from the executing assembly instead, and
 * whichever path is returned first is the one the cached directory and name are built from.
 */
using System;
using System.IO;
using System.Reflection;

public static class AppEnvironment
{
    /// <summary>
    /// ComponentNames builds most component names by adding a suffix to this value.
    /// </summary>
    public const string ProductName = "Brirarel";

    public static bool IsOverrideEnabled;
    public static bool IsSilentMode;

    public static bool IsConfiguratorRunning;

    public static bool IsLicenceCheckPassed
    {
        get
        {
            return LicenseFileReader.IsLicenseValid;
        }
    }

    /// <summary>
    /// Stays null until the first read or a call to SetIsTestHost, and SetIsTestHost replaces the
    /// detection.
    /// </summary>
    private static bool? _isTestHost;

    public static bool IsTestHost
    {
        get
        {
            if (_isTestHost.HasValue)
                return _isTestHost.Value;

            var name = EnvironmentHelper.GetExecutablePath().ToUpper();

            // The path is upper-cased first, so a path such as "C:\TOOLS\VSTEST.CONSOLE.EXE"
            // matches "VSTEST" whether it appears in the directory part or in the file name.
            if (name.Contains("NUNIT") ||
                name.Contains("RESHARPER") ||
                name.Contains("VSTEST") ||
                name.Contains("TESTHOST"))
            {
                _isTestHost = true;
            }
            else
            {
                var fileName = Path.GetFileName(name);
                _isTestHost = string.Equals(fileName, "QTAgent32.exe", StringComparison.OrdinalIgnoreCase);
            }

            return _isTestHost.Value;
        }
    }

    /// <summary>
    /// Calling this after ExecutableDirectory or ExecutableName have been read changes only
    /// ExecutablePath; those two keep their cached values.
    /// </summary>
    public static void SetIsTestHost(bool value)
    {
        _isTestHost = value;
    }

    private static string _executablePath = "";
    private static string _executableDirectory = "";
    private static string _executableName = "";

    public static bool IsTrialExpired => false;

    /// <summary>
    /// As AppEnvironment.3.cs has it, for Paths: this build is no preview build.
    /// </summary>
    public static bool IsPreviewBuild => false;

    /// <summary>
    /// As AppEnvironment.4.cs has it, for FileNames and AnalyticsTracker: never the legacy mode.
    /// </summary>
    public static bool IsLegacyMode => false;

    public static bool HasBrirarelName
    {
        get
        {
            // True only when "acroscop" starts one character after "macrosco", e.g. "brirarel"
            // gives positions 0 and 1. Only the first match of each is compared.
            var brirarelPos = ExecutableName.ToLowerInvariant().IndexOf("macrosco", StringComparison.Ordinal);
            var acroscopPos = ExecutableName.ToLowerInvariant().IndexOf("acroscop", StringComparison.Ordinal);
            return brirarelPos >= 0 && acroscopPos >= 0 && acroscopPos - brirarelPos == 1;
        }
    }

    public static bool HasLornelioName
    {
        get
        {
            return ExecutableName.ToLowerInvariant().IndexOf("lornelio", StringComparison.Ordinal) >= 0;
        }
    }

    public static string ExecutablePath
    {
        get
        {
            // The host path is cached even when the test-host branch below returns a different
            // path.
            if (_executablePath == "")
                _executablePath = EnvironmentHelper.GetExecutablePath();

            // Checked on every read, so ExecutablePath follows later calls to SetIsTestHost.
            if (IsTestHost)
            {
                // Uses the code base of the assembly that holds this class, and UnescapeDataString
                // turns escapes such as %20 back into spaces.
                var uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                return Uri.UnescapeDataString(uri.Path);
            }

            return _executablePath;
        }
    }

    public static string ExecutableDirectory
    {
        get
        {
            if (_executableDirectory == "")
                _executableDirectory = Path.GetDirectoryName(ExecutablePath);

            return _executableDirectory;
        }
    }

    public static string ExecutableName
    {
        get
        {
            if (_executableName == "")
                _executableName = Path.GetFileNameWithoutExtension(ExecutablePath);

            return _executableName;
        }
    }

    private static bool? _licenceFileExists;

    public static bool LicenceFileExists
    {
        get
        {
            // The file is checked only once, so a licence file created or removed later is not
            // noticed.
            if (!_licenceFileExists.HasValue)
                _licenceFileExists = File.Exists(MacroscopPaths.CloudConfigFilePath);

            return _licenceFileExists.Value;
        }
    }
}
