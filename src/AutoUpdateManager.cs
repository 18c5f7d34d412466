/*
 * Locates client update packages on disk and decides whether an update can be offered. A static
 * constructor sets the updates folder from the common config channel name, or falls back to an
 * AutoUpdate folder beside the executable, and registers the two client packages. Lookups then map
 * an UpdateType to a file name, and to a path only when that file exists. GetLatestVersion reports
 * the configured version only when every registered package is on disk. IsUpdateAvailable and
 * IsObsoleteServerSettingSupport compare that version with a fixed minimum and with a caller's
 * version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Gardalor;

public static class AutoUpdateManager
{
	public const string AutoUpdateDirName = "AutoUpdate";

	private static readonly IVersionedComponent _commonConfigReader;
	public static string UpdatesFolder;

	/// <summary>
	/// Keyed by UpdateType equality; register and lookup guard it by locking the dictionary itself.
	/// </summary>
	private static readonly Dictionary<UpdateType, string> _autoUpdatesPackageFileNames;

	static AutoUpdateManager()
	{
		_autoUpdatesPackageFileNames = new Dictionary<UpdateType, string>();

		_commonConfigReader = ApplicationHost.CoreServices.GetCommonConfigReader();
		UpdatesFolder = _commonConfigReader.GetChannelName();

		if (string.IsNullOrEmpty(UpdatesFolder))
		{
			UpdatesFolder = Path.Combine(AppEnvironment.ExecutableDirectory, AutoUpdateDirName);
		}

		// The two client packages differ only in the boolean flag of UpdateType and in file name.
		RegisterUpdate(new UpdateType(AutoUpdateLevels.Level1_OnlyFiles, false, AutoUpdateType.Client_update), "client_x86_level1.zip");
		RegisterUpdate(new UpdateType(AutoUpdateLevels.Level1_OnlyFiles, true, AutoUpdateType.Client_update), "client_x64_level1.zip");
	}

	public static void RegisterUpdate(UpdateType updateType, string packageFileName)
	{
		lock (_autoUpdatesPackageFileNames)
		{
			// A second registration for an equal UpdateType throws rather than replacing the
			// stored file name.
			if (_autoUpdatesPackageFileNames.ContainsKey(updateType))
			{
				throw new GardalorException("This type of update already exists.UHGFES49RSS74U.");
			}

			_autoUpdatesPackageFileNames.Add(updateType, packageFileName);
		}
	}

	public static string GetUpdateFilePath(UpdateType updateType)
	{
		string packageFileName = GetUpdateFileName(updateType);
		string updatePackagePath = Path.Combine(UpdatesFolder, packageFileName);

		// An unregistered type yields an empty name, so the combined path is just the folder; the
		// empty-name check makes that case return null.
		if (string.IsNullOrEmpty(packageFileName) || !File.Exists(updatePackagePath))
		{
			return null;
		}
		else
		{
			return updatePackagePath;
		}
	}

	public static string GetUpdateFileName(UpdateType updateType)
	{
		lock (_autoUpdatesPackageFileNames)
		{
			if (!_autoUpdatesPackageFileNames.ContainsKey(updateType))
			{
				return string.Empty;
			}

			return _autoUpdatesPackageFileNames[updateType];
		}
	}

	public static Version GetLatestVersion()
	{
		// If any registered package is missing, this returns 0.0, which fails the major-version
		// check in IsUpdateAvailable.
		if ( _autoUpdatesPackageFileNames.Keys.Any( updateType => string.IsNullOrEmpty( GetUpdateFilePath( updateType ) ) ) )
		{
			return new Version();
		}

		return _commonConfigReader.GetVersion();
	}

	public static bool IsUpdateAvailable( Version compareVersion = null )
	{
		var minAllowedVersion = new Version( "3.6.84" );
		var currentAoVersion = GetLatestVersion();
		if ( compareVersion == null )
			compareVersion = new Version();

		// Only major and minor are compared with the minimum. Example: latest 3.7.0 with
		// compareVersion 3.6.90 gives true, while latest 4.0.0 gives false because the major must
		// equal 3.
		return currentAoVersion.Major == minAllowedVersion.Major 
						&& currentAoVersion.Minor >= minAllowedVersion.Minor 
						&& currentAoVersion > compareVersion;
	}

	public static bool IsAutoUpdateEnabled()
	{
		if( VideoServerFacade.ServerSettings == null )
			return false;

		return VideoServerFacade.ServerSettings.IsClientAutoUpdateEnabled ?? false;
	}

	public static bool HasUpdateFile(UpdateType updateType)
	{
		return !string.IsNullOrEmpty(GetUpdateFilePath(updateType));
	}
	
	public static bool IsObsoleteServerSettingSupport( string serverVersion )
	{
		var supportVersion = new Version( serverVersion );
		var newServerVersion = new Version( "3.6.84" );

		// new Version throws on a null or malformed string. Example: server "3.6.50", latest
		// 3.6.90 and auto update enabled gives true.
		return IsAutoUpdateEnabled() && IsUpdateAvailable( supportVersion ) && supportVersion < newServerVersion;
	}
}
