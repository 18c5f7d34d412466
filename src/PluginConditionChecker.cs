/*
 * Decides whether a plugin's conditions hold on this machine. It checks, in turn, the required
 * files (relative to the folder of the IoC file), the DynamicRegistryPath values, the operating
 * system and the application role. MeetsConditions returns false at the first check that fails.
 */
using System;
using System.IO;
using System.Linq;
using Gardalor;
using Gardalor.Core.ExternalPlugins;

class PluginConditionChecker
{
    readonly bool _isClient;
    readonly bool _isServer;
    readonly string _baseDirectory;

    public PluginConditionChecker(string iocFilePath,
        FlagPair appFlags)
    {
        if (iocFilePath == null)
        {
            throw new ArgumentNullException("iocFilePath");
        }

        // The Client role comes from HasAudio and the Server role from HasVideo; both can be true
        // at once.
        _isClient = appFlags.HasAudio;
        _isServer = appFlags.HasVideo;
        _baseDirectory = Path.GetDirectoryName(iocFilePath);
    }

    public bool MeetsConditions(PluginConditions conditions)
    {
        // Any over an empty list is false, so a plugin with no required files or variables passes
        // these two checks.
        if (conditions.RequiredFiles.Any(IsFileMissing))
        {
            return false;
        }

        if (conditions.RequiredEnvironmentVariables.Any(IsRegistryValueMissing))
        {
            return false;
        }

        if (!CheckOsType(conditions.OsType))
        {
            return false;
        }

        if (!CheckAppType(conditions.AppType))
        {
            return false;
        }

        return true;
    }

    bool CheckAppType(AppTypeCondition appType)
    {
        if (appType == AppTypeCondition.Any)
        {
            return true;
        }

        // Client and Server match only when the matching flag was set; a value other than Any,
        // Client or Server returns false.
        return _isClient && appType == AppTypeCondition.Client ||
            _isServer && appType == AppTypeCondition.Server;
    }

    bool FileExists(string relativePath)
    {
        string fullPath = Path.GetFullPath(Path.Combine(_baseDirectory, relativePath));

        if (!fullPath.Contains("*"))
        {
            return File.Exists(fullPath);
        }

        string directory = Path.GetDirectoryName(fullPath);
        string pattern = Path.GetFileName(fullPath);
        return Directory.Exists(directory) && Directory.GetFiles(directory, pattern).Length > 0;
    }

    bool RegistryValueExists(EnvironmentVariableCondition condition)
    {
        var path = new DynamicRegistryPath(condition.Name, condition.Value);
        return !string.IsNullOrEmpty(path.Value);
    }

    bool CheckOsType(OsTypeCondition osType)
    {
        if (osType == OsTypeCondition.Any)
        {
            return true;
        }

        // A Unix system satisfies the Linux condition; a value other than Any, Windows or Linux
        // returns false.
        return
            OperatingSystemExtensions.IsWindows(Environment.OSVersion) &&
            osType == OsTypeCondition.Windows ||
            OperatingSystemExtensions.IsUnix(Environment.OSVersion) &&
            osType == OsTypeCondition.Linux;
    }

    bool IsFileMissing(string relativePath)
    {
        return !FileExists(relativePath);
    }

    bool IsRegistryValueMissing(EnvironmentVariableCondition condition)
    {
        return !RegistryValueExists(condition);
    }
}
