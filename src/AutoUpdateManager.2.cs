/*
 * Keeps a registry that maps each UpdateType to a package file name and decides whether a client
 * should auto-update. The static constructor picks the update folder and registers two client
 * packages. GetPackagePath resolves a name to an existing file in that folder. GetLatestVersion
 * reports the assembly version only when every registered package file exists, and the two
 * availability checks compare that version with the caller's version and a fixed minimum.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gardalor;

public static class AutoUpdateManager
{
    public const string AutoUpdateFolderName = "AutoUpdate";

    private static IVersionInfo _versionInfo;

    public static string UpdateFolder;

    private static readonly Dictionary<UpdateType, string> _packages;

    static AutoUpdateManager()
    {
        _packages = new Dictionary<UpdateType, string>();
        _versionInfo = AppLauncher.Services.GetVersionInfo();
        UpdateFolder = _versionInfo.GetProductName();
        // The product name is used as the folder, and only a null or empty name falls back to
        // AutoUpdate under the executable directory.
        if (string.IsNullOrEmpty(UpdateFolder))
        {
            UpdateFolder = Path.Combine(AppEnvironment.ExecutableDirectory, AutoUpdateFolderName);
        }

        RegisterPackage(new UpdateType(AutoUpdateLevels.Level1_OnlyFiles, false, AutoUpdateType.Client_update), "client_x86_level1.zip");
        RegisterPackage(new UpdateType(AutoUpdateLevels.Level1_OnlyFiles, true, AutoUpdateType.Client_update), "client_x64_level1.zip");
    }

    public static void RegisterPackage(UpdateType updateType, string fileName)
    {
        lock (_packages)
        {
            // UpdateType's own equality decides what counts as a duplicate, and registering an
            // existing type throws rather than replacing its file name.
            if (_packages.ContainsKey(updateType))
            {
                throw new GardalorException("Такой тип обновления уже существует. uhgfes49rss74u");
            }

            _packages.Add(updateType, fileName);
        }
    }

    public static string GetPackagePath(UpdateType updateType)
    {
        string fileName = GetPackageFileName(updateType);
        string path = Path.Combine(UpdateFolder, fileName);
        // An unregistered type gives an empty name, and Path.Combine would then return the folder
        // itself, so the name is tested as well as File.Exists.
        if (string.IsNullOrEmpty(fileName) || !File.Exists(path))
        {
            return null;
        }

        return path;
    }

    public static string GetPackageFileName(UpdateType updateType)
    {
        lock (_packages)
        {
            if (!_packages.ContainsKey(updateType))
            {
                return string.Empty;
            }

            return _packages[updateType];
        }
    }

    public static Version GetLatestVersion()
    {
        // If even one package file is missing the result is 0.0, which fails the Major test in
        // IsUpdateAvailable, so no update is offered.
        if (_packages.Keys.Any(updateType => string.IsNullOrEmpty(GetPackagePath(updateType))))
        {
            return new Version();
        }

        return _versionInfo.GetAssemblyVersion();
    }

    public static bool IsUpdateAvailable(Version currentVersion = null)
    {
        Version minimalVersion = new Version("3.5.34");
        Version latestVersion = GetLatestVersion();
        if (currentVersion == null)
        {
            currentVersion = new Version();
        }

        // Example: latest 3.6.0 and current 3.5.10 give Major 3 == 3, Minor 6 >= 5 and 3.6.0 >
        // 3.5.10, so the result is true. A latest version of 4.0 fails on Major.
        return latestVersion.Major == minimalVersion.Major && latestVersion.Minor >= minimalVersion.Minor && latestVersion > currentVersion;
    }

    public static bool IsAutoUpdateEnabled()
    {
        if (VideoServerFacade.ServerSettings == null)
        {
            return false;
        }

        return VideoServerFacade.ServerSettings.IsClientAutoUpdateEnabled.GetValueOrDefault();
    }

    public static bool HasPackage(UpdateType updateType)
    {
        return !string.IsNullOrEmpty(GetPackagePath(updateType));
    }

    public static bool ShouldUpdateFrom(string version)
    {
        Version clientVersion = new Version(version);
        Version minimalVersion = new Version("3.5.34");
        // The Version constructor throws on a null or malformed string, and only clients older
        // than 3.5.34 are told to update.
        return IsAutoUpdateEnabled() && IsUpdateAvailable(clientVersion) && clientVersion < minimalVersion;
    }
}
