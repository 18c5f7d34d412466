/*
 * Central table of the product's file and folder locations: name constants, lazily cached
 * directory getters, and full file paths fixed once when the class is first used. Paths fall into
 * three roots: machine-wide CommonApplicationData (server configs, Config, the shared Brirarel
 * folder, backups), per-user LocalApplicationData (v1.1 configs, preview and plan images), and the
 * executable's install directory. Each cached getter fills a private field that starts empty, and
 * several also create the folder on disk. The static readonly paths are built in declaration order
 * during type initialization, so touching any member can create the Config folder and fixes the
 * server-config file paths to the legacy mode in effect at that moment.
 */
using Gardalor;
using System;
using System.IO;

public static class AppPaths
{
  /// <summary>
  /// Cache fields for the lazy getters below. An empty string means the value is not yet computed,
  /// and nothing here ever resets a field. Concurrent first reads may each compute the value, but
  /// they produce the same string.
  /// </summary>
  private static string _localBrirarelDirectory = "";
  private static string _configDirectory = string.Empty;
  private static string _commonBrirarelDirectory = "";
  private static string _configsV1Directory = "";
  private static string _previewImagesDirectory = "";
  private static string _plansImagesClientDirectory = "";
  private static string _plansImagesPathConfigurator = "";
  /// <summary>
  /// The file-path fields further down repeat most of these names as literals, so changing a
  /// constant here does not move the matching path.
  /// </summary>
  public const string McUpdateWebName = "mcupdw";
  public const string McUpdateLogicName = "mcupdl";
  public const string LicenceFileExtension = "lic";
  public const string McKeyRequestName = "McKeyRequest";
  public const string McKeyName = "McKey";
  public const string ConfigsBackupsFolderName = "ConfigsBackups";
  public const string EventsDatabaseFolderName = "EventsDatabase";
  public const string ServerConfigsFolderName = "ServerConfigs";
  public const string DemoServerConfigsFolderName = "DemoServerConfigs";
  /// <summary>
  /// Same value as ServerConfigsFolderName.
  /// </summary>
  public const string ServerConfigsFolderAlias = "ServerConfigs";
  public const string ConfigFolderName = "Config";
  public const string ConfigsFolderName = "Configs";
  public const string PreviewImagesFolderName = "PreviewImages";
  public const string PlansImagesFolderName = "PlansImages";
  public const string ServerIdKey = "ServerId";
  public const string ServerStateConfigFileName = "ServerState.SrvConf";
  public const string ServerConfigFileName = "Server.SrvConf";
  public const string SingleServerConfigFileName = "SingleServerConfig.CmnConf";
  public const string ArchiveSystemXmlFileName = "ArchiveSystem.xml";
  public const string ArchiveSystemVersionFileName = "ArchiveSystem.ver";
  public const string ArchiveSystemStateFileName = "ArchiveSystem.state";
  public const string ArchiveSystemReplicationFileName = "ArchiveSystemReplication.xml";
  public const string ArchiveSystemConfFileName = "ArchiveSystem.conf";
  public const string ArchiveLogicDriveFileName = "ArchiveLogicDrive.xml";
  public const string InitCounterFileName = "InitCounter";
  public const string DisableUpnpFileName = "DisableUpnp";
  public const string BrirarelNvrFolderName = "BrirarelNvr";
  public const string LicenceFileName = "licence.lic";
  public const string AnalyticsIdFileName = "analytics.id";
  public const string SchedulePoolFileName = "SchedulePool.conf";
  public const string ServerProblemFileName = "ServerProblem.bin";
  public const string StandaloneConfiguratorExchangeFileName = "scexchange.bin";
  public const string IcExchangeFileName = "icexchange.bin";
  public const string StatusWndcExchangeFileName = "statuswndcexchange.bin";

  /// <summary>
  /// Recomputed on every read and never created on disk, so it follows the current value of
  /// IsLegacyMode.
  /// </summary>
  public static string ServerConfigsDirectory
  {
    get
    {
      // Legacy mode gives CommonApplicationData\BrirarelDemoServerConfigs. Otherwise the result is
      // CommonApplicationData\BrirarelServerConfigs, because the prefix and suffix are joined with
      // no separator.
      if (AppHelpers.IsLegacyMode)
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), string.Format("{0}{1}", "Brirarel", "DemoServerConfigs"));
      return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), string.Format("{0}{1}", "Brirarel", "ServerConfigs"));
    }
  }

  public static string LocalBrirarelDirectory
  {
    get
    {
      // Only caches the per-user root. It never creates the folder, unlike most of the getters
      // built on it.
      if (string.IsNullOrEmpty(AppPaths._localBrirarelDirectory))
        AppPaths._localBrirarelDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Brirarel");
      return AppPaths._localBrirarelDirectory;
    }
  }

  public static readonly string ServiceConfigFileName = string.Format("{0}{1}", "Brirarel", "Service.cfg");
  public static readonly string ArchiveFolderName = string.Format("{0}{1}", "Brirarel", "Archive");

  public static string CommonAppDataDirectory => Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

  /// <summary>
  /// Sits directly under CommonApplicationData with no Brirarel prefix. It is not cached and not
  /// created.
  /// </summary>
  public static string ConfigsBackupsDirectory => Path.Combine(AppPaths.CommonAppDataDirectory, AppPaths.ConfigsBackupsFolderName);

  public static string ConfigDirectory
  {
    get
    {
      // Uses IsNullOrEmpty where the other getters compare with ""; both work because the field
      // starts empty.
      if (!string.IsNullOrEmpty(AppPaths._configDirectory))
        return AppPaths._configDirectory;
      string data = AppPaths.CommonAppDataDirectory;
      string folderName = string.Format("{0}{1}", "Brirarel", "Config");
      AppPaths._configDirectory = Path.Combine(data, folderName);
      // The folder is created only on the first read. If it is deleted later, the cached path is
      // returned without being recreated; the same holds for every creating getter here.
      if (!Directory.Exists(AppPaths._configDirectory))
        Directory.CreateDirectory(AppPaths._configDirectory);
      return AppPaths._configDirectory;
    }
  }

  public static string CommonBrirarelDirectory
  {
    get
    {
      // Yields CommonApplicationData\Brirarel, a different folder from the BrirarelConfig and
      // BrirarelServerConfigs siblings.
      if (AppPaths._commonBrirarelDirectory == "")
      {
        AppPaths._commonBrirarelDirectory = Path.Combine(AppPaths.CommonAppDataDirectory, "Brirarel");
        if (!Directory.Exists(AppPaths._commonBrirarelDirectory))
          Directory.CreateDirectory(AppPaths._commonBrirarelDirectory);
      }
      return AppPaths._commonBrirarelDirectory;
    }
  }

  public static string ConfigsV1Directory
  {
    get
    {
      if (AppPaths._configsV1Directory == "")
      {
        // Resolves under LocalApplicationData, e.g. ...\Brirarel\Configs\v1.1, so it is per user,
        // not shared across users.
        AppPaths._configsV1Directory = Path.Combine(AppPaths.LocalBrirarelDirectory, AppPaths.ConfigsFolderName, "v1.1");
        if (!Directory.Exists(AppPaths._configsV1Directory))
          Directory.CreateDirectory(AppPaths._configsV1Directory);
      }
      return AppPaths._configsV1Directory;
    }
  }

  public static string PreviewImagesDirectory
  {
    get
    {
      // Unlike the two PlansImages getters, this one does not create its folder, so callers
      // writing previews must ensure it exists.
      if (AppPaths._previewImagesDirectory == "")
        AppPaths._previewImagesDirectory = Path.Combine(AppPaths.LocalBrirarelDirectory, AppPaths.PreviewImagesFolderName);
      return AppPaths._previewImagesDirectory;
    }
  }

  public static string PlansImagesClientDirectory
  {
    get
    {
      if (AppPaths._plansImagesClientDirectory == "")
      {
        AppPaths._plansImagesClientDirectory = Path.Combine(AppPaths.LocalBrirarelDirectory, AppPaths.PlansImagesFolderName, "Client");
        if (!Directory.Exists(AppPaths._plansImagesClientDirectory))
          Directory.CreateDirectory(AppPaths._plansImagesClientDirectory);
      }
      return AppPaths._plansImagesClientDirectory;
    }
  }

  public static string PlansImagesPathConfigurator
  {
    get
    {
      if (AppPaths._plansImagesPathConfigurator == "")
      {
        AppPaths._plansImagesPathConfigurator = Path.Combine(AppPaths.LocalBrirarelDirectory, AppPaths.PlansImagesFolderName, "Configurator");
        if (!Directory.Exists(AppPaths._plansImagesPathConfigurator))
          Directory.CreateDirectory(AppPaths._plansImagesPathConfigurator);
      }
      return AppPaths._plansImagesPathConfigurator;
    }
  }

  /// <summary>
  /// The Guid is formatted in its default hyphenated form, giving
  /// ConfigsV1Directory\xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx.Guard. Reading ConfigsV1Directory also
  /// creates the v1.1 folder.
  /// </summary>
  public static string GetGuardConfigFilePath(Guid id) => Path.Combine(AppPaths.ConfigsV1Directory, string.Format("{0}.Guard", id));

  /// <summary>
  /// With ProductNames.Configurator this becomes "BrirarelConfigurator.exe".
  /// </summary>
  public static readonly string ConfiguratorExeName = string.Format("{0}.exe", ProductNames.Configurator);
  public static readonly string ClientExeName = string.Format("{0}.exe", ProductNames.Client);
  /// <summary>
  /// Must stay above every field that combines with it. Static initializers run in textual order,
  /// so a field placed earlier would see null here and Path.Combine would throw.
  /// </summary>
  public static readonly string InstallDirectory = AppEnvironment.ExecutableDirectory;
  public static readonly string FilenameOfServerNotification = Path.Combine(AppPaths.InstallDirectory, AppPaths.ServerProblemFileName);
  /// <summary>
  /// Reading ConfigDirectory here means type initialization itself creates the BrirarelConfig
  /// folder.
  /// </summary>
  public static readonly string AnalyticsIdFilePath = Path.Combine(AppPaths.ConfigDirectory, "analytics.id");
  /// <summary>
  /// This and the following ServerConfigsDirectory paths are computed once from IsLegacyMode at
  /// type initialization, while the property itself is re-evaluated on every read.
  /// </summary>
  public static readonly string ServerIdFilePath = Path.Combine(AppPaths.ServerConfigsDirectory, "ServerId");
  public static readonly string ServerStateConfigFilePath = Path.Combine(AppPaths.ServerConfigsDirectory, "ServerState.SrvConf");
  public static readonly string ServerConfigFilePath = Path.Combine(AppPaths.ServerConfigsDirectory, "Server.SrvConf");
  /// <summary>
  /// This path nests one level deeper, e.g.
  /// ...\BrirarelServerConfigs\ServerConfigs\SingleServerConfig.CmnConf.
  /// </summary>
  public static readonly string SingleServerConfigFilePath = Path.Combine(AppPaths.ServerConfigsDirectory, "ServerConfigs", "SingleServerConfig.CmnConf");
  public static readonly string ArchiveSystemXmlFilePath = Path.Combine(AppPaths.ServerConfigsDirectory, "ArchiveSystem.xml");
  public static readonly string ArchiveSystemVersionFilePath = Path.Combine(AppPaths.ServerConfigsDirectory, "ArchiveSystem.ver");
  public static readonly string ArchiveSystemStateFilePath = Path.Combine(AppPaths.ServerConfigsDirectory, "ArchiveSystem.state");
  public static readonly string ArchiveSystemReplicationFilePath = Path.Combine(AppPaths.ServerConfigsDirectory, "ArchiveSystemReplication.xml");
  public static readonly string ArchiveSystemConfFilePath = Path.Combine(AppPaths.ServerConfigsDirectory, "ArchiveSystem.conf");
  public static readonly string LicenceFilePath = Path.Combine(AppPaths.ServerConfigsDirectory, "licence.lic");
  public static readonly string SchedulePoolFilePath = Path.Combine(AppPaths.ServerConfigsDirectory, "SchedulePool.conf");
  /// <summary>
  /// These install-directory files sit beside the executable, so they are machine-wide and not per
  /// user.
  /// </summary>
  public static readonly string InitCounterFilePath = Path.Combine(AppPaths.InstallDirectory, "InitCounter");
  public static readonly string ServerProblemFilePath = Path.Combine(AppPaths.InstallDirectory, "ServerProblem.bin");
  public static readonly string ServiceConfigFilePath = Path.Combine(AppPaths.InstallDirectory, AppPaths.ServiceConfigFileName);
  public static readonly string DisableUpnpFilePath = Path.Combine(AppPaths.InstallDirectory, "DisableUpnp");
  public static readonly string BrirarelNvrFilePath = Path.Combine(AppPaths.InstallDirectory, "BrirarelNvr");
}
