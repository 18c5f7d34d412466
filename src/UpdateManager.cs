/*
 * Keeps a lock-guarded map from update type to package file name, resolves the names to files in
 * an update folder, and compares versions to decide whether an update applies. The static
 * constructor fixes the folder and registers two client packages. The map then drives both
 * availability and the offered version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gardalor;
using Version = System.Version;

public static class UpdateManager
{
    public const string UpdateFolderName = "AutoUpdate";

    private static readonly Dictionary<UpdateType, string> _updateInfoMap;

	private static IProductInfo _productInfo;

    public static string UpdateInfoDir;

    static UpdateManager()
    {
        _updateInfoMap = new Dictionary<UpdateType, string>();
        _productInfo = AnalystSettingsRegistry.Current.GetProductInfo();
        // The product name is used as the folder. When it is empty, the folder falls back to
        // AutoUpdate under the executable directory.
        UpdateInfoDir = _productInfo.GetProductName();

        if (string.IsNullOrEmpty(UpdateInfoDir))
        {
            UpdateInfoDir = Path.Combine(AppEnvironment.ExecutableDirectory, UpdateFolderName);
        }

        RegisterPackage(new UpdateType(AutoUpdateLevels.Level1_OnlyFiles, false, AutoUpdateType.Client_update),
            "client_x86_level1.zip");

        RegisterPackage(new UpdateType(AutoUpdateLevels.Level1_OnlyFiles, true, AutoUpdateType.Client_update),
            "client_x64_level1.zip");
    }

    public static void RegisterPackage(UpdateType updateType, string fileName)
    {
        lock (_updateInfoMap)
        {
            if (_updateInfoMap.ContainsKey(updateType))
            {
                // Each update type can be registered only once. A duplicate throws and leaves the
                // existing entry unchanged.
                throw new GardalorException("Такой тип обновления уже существует. uhgfes49rss74u");
            }

            _updateInfoMap.Add(updateType, fileName);
        }
    }

    public static string GetPackagePath(UpdateType updateType)
    {
        var fileName = GetPackageFileName(updateType);
        var filepath = Path.Combine(UpdateInfoDir, fileName);
        // Returns null when the type is unregistered (empty name) or the package file is absent.
        if (string.IsNullOrEmpty(fileName) || !File.Exists(filepath))
        {
            return null;
        }

        return filepath;
    }

    public static string GetPackageFileName(UpdateType updateType)
    {
        lock (_updateInfoMap)
        {
            return !_updateInfoMap.ContainsKey(updateType) ? string.Empty : _updateInfoMap[updateType];
        }
    }

    public static Version GetAvailableVersion()
    {
        // Version 0.0 is returned as soon as any registered package file is missing.
        if (_updateInfoMap.Keys.Any(updateType =>
            string.IsNullOrEmpty(GetPackagePath(updateType))))
        {
            return new Version();
        }

        return _productInfo.GetProductVersion();
    }

    public static bool HasNewerCompatibleVersion(Version currentVersion = null)
    {
        var curVer = new Version(ProductTypeRegistry.CurrentProduct.Version);
        var ver = GetAvailableVersion();

        if (currentVersion == null)
        {
            currentVersion = new Version();
        }

        // The available version must keep the product's major version, have a minor version at
        // least as high, and be greater than currentVersion. For example, with the product at 2.3
        // and currentVersion 2.4, an available 2.5 gives true, while 3.0 gives false.
        return ((ver.Major == curVer.Major) && (ver.Minor >= curVer.Minor) && (ver > currentVersion));
    }

    public static bool IsClientAutoUpdateEnabled()
    {
        if (ServerGateway.ServerSettings == null)
        {
            return false;
        }

        return ServerGateway.ServerSettings.IsClientAutoUpdateEnabled.GetValueOrDefault();
    }

    public static bool IsUpdateAvailable(UpdateType updateType)
    {
        return !string.IsNullOrEmpty(GetPackagePath(updateType));
    }

    public static bool IsUpdateApplicable(string clientVersion)
    {
        var ver = new Version(clientVersion);
        var curServerVer = new Version(ProductTypeRegistry.CurrentProduct.Version);
        // An update applies only when auto-update is enabled, a newer compatible package exists,
        // and the client is older than this product's own version. For example, client 2.2 with
        // the product at 2.3 and a package at 2.3 gives true.
        return (IsClientAutoUpdateEnabled() && (HasNewerCompatibleVersion(ver) && (ver < curServerVer)));
    }
}
