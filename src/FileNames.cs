/// <summary>
/// Builds the names and full paths of the product's files and folders under the common and local
/// application-data folders and the executable's folder. Most configuration paths hang off
/// ConfigDirectory, which adds a per-instance subfolder once SetServerInstance has been given a
/// positive number. Those getters are rebuilt on every read, so they follow later instance changes.
/// Several directory getters cache their first result and create the folder on first read. The
/// static readonly paths at the end are fixed when the type initializes.
/// </summary>
public static class FileNames
{
	public const string UpdateWinName = "mcupdw";

	public const string UpdateLinuxName = "mcupdl";

	public const string LicenceFileExtension = "lic";

	public const string McKeyRequestName = "McKeyRequest";

	public const string McKeyName = "McKey";

	private static string _serverInstanceName;

	/// <summary>
	/// Null until SetServerInstance is given a positive number, and only that method sets it.
	/// </summary>
	public static string ServerInstanceName
	{
		get
		{
			return _serverInstanceName;
		}
		private set
		{
			_serverInstanceName = value;
		}
	}

	public const string ConfigsBackupsFolder = "ConfigsBackups";

	public const string EventsDatabaseFolder = "EventsDatabase";

	public const string ServerConfigsFolder = "ServerConfigs";

	public const string DemoServerConfigsFolder = "DemoServerConfigs";

	public static string ConfigDirectory
	{
		get
		{
			if (AppEnvironment.IsLegacyMode) {
				return System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), string.Format("{0}{1}", "Brirarel", DemoServerConfigsFolder));
			}
			// The base folder is the common application-data folder plus the product name joined
			// directly to ServerConfigs, with no separator between them.
			string path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), string.Format("{0}{1}", "Brirarel", "ServerConfigs"));
			if (string.IsNullOrWhiteSpace(ServerInstanceName)) {
				return path;
			}
			// For example, after SetServerInstance(3) this yields the base folder plus
			// ServerInstance_3. With no instance name, or a whitespace-only one, the base folder
			// itself is returned.
			return System.IO.Path.Combine(path, ServerInstanceName);
		}
	}

	public const string ServerConfigsDirName = "ServerConfigs";

	public static string ServerIdFilePath
	{
		get
		{
			// Like the other paths built on ConfigDirectory, this is rebuilt on each read and
			// reflects the current server instance.
			return System.IO.Path.Combine(ConfigDirectory, ServerIdFileName);
		}
	}

	public const string ConfigFolder = "Config";

	public const string ConfigsFolder = "Configs";

	public const string PreviewImagesFolder = "PreviewImages";

	public const string PlansImagesFolder = "PlansImages";

	public const string ServerIdFileName = "ServerId";

	public const string ServerStateConfFile = "ServerState.SrvConf";

	public const string ServerConfFile = "Server.SrvConf";

	public static string ServerStateConfPath
	{
		get
		{
			return System.IO.Path.Combine(ConfigDirectory, ServerStateConfFile);
		}
	}

	public static string ServerConfPath
	{
		get
		{
			return System.IO.Path.Combine(ConfigDirectory, ServerConfFile);
		}
	}

	public const string SingleServerConfFile = "SingleServerConfig.CmnConf";

	public static string SingleServerConfPath
	{
		get
		{
			// A ServerConfigs segment is added under ConfigDirectory, which already ends in the
			// product-prefixed ServerConfigs folder or an instance subfolder of it.
			return System.IO.Path.Combine(ConfigDirectory, "ServerConfigs", SingleServerConfFile);
		}
	}

	public const string ArchiveSystemXmlFile = "ArchiveSystem.xml";

	public static string ArchiveSystemXmlPath
	{
		get
		{
			return System.IO.Path.Combine(ConfigDirectory, ArchiveSystemXmlFile);
		}
	}

	public const string ArchiveSystemVersionFile = "ArchiveSystem.ver";

	public static string ArchiveSystemVersionPath
	{
		get
		{
			return System.IO.Path.Combine(ConfigDirectory, ArchiveSystemVersionFile);
		}
	}

	public const string ArchiveSystemStateFile = "ArchiveSystem.state";

	public static string ArchiveSystemStatePath
	{
		get
		{
			return System.IO.Path.Combine(ConfigDirectory, ArchiveSystemStateFile);
		}
	}

	public const string ArchiveReplicationXmlFile = "ArchiveSystemReplication.xml";

	public static string ArchiveReplicationXmlPath
	{
		get
		{
			return System.IO.Path.Combine(ConfigDirectory, ArchiveReplicationXmlFile);
		}
	}

	public const string ArchiveSystemConfFile = "ArchiveSystem.conf";

	public static string ArchiveSystemConfPath
	{
		get
		{
			return System.IO.Path.Combine(ConfigDirectory, ArchiveSystemConfFile);
		}
	}

	public const string ArchiveLogicDriveXmlFile = "ArchiveLogicDrive.xml";

	public const string InitCounterFile = "InitCounter";

	public const string DisableUpnpFile = "DisableUpnp";

	public const string BrirarelNvrFolder = "BrirarelNvr";

	public const string LicenceFile = "licence.lic";

	public static string LicencePath
	{
		get
		{
			return System.IO.Path.Combine(ConfigDirectory, LicenceFile);
		}
	}

	public const string AnalyticsIdFile = "analytics.id";

	public const string SchedulePoolConfFile = "SchedulePoolVer2_3.conf";

	public static string SchedulePoolConfPath
	{
		get
		{
			return System.IO.Path.Combine(ConfigDirectory, SchedulePoolConfFile);
		}
	}

	public const string ServerProblemFile = "ServerProblem.bin";

	public static readonly string ServiceConfigFileName = string.Format("{0}Service.cfg", "Brirarel");

	public const string StandaloneConfiguratorExchangeFileName = "scexchange.bin";

	public const string IcExchangeFile = "icexchange.bin";

	public const string StatusWndExchangeFile = "statuswndcexchange.bin";

	private static string _localAppDataDirectory = "";

	public static string LocalAppDataDirectory
	{
		get
		{
			// Cached after the first read and, unlike several folders below, not created here.
			if (string.IsNullOrEmpty(_localAppDataDirectory)) {
				_localAppDataDirectory = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Brirarel");
			}
			return _localAppDataDirectory;
		}
	}

	public static string CommonAppDataDirectory
	{
		get
		{
			return System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
		}
	}

	public static string ConfigsBackupsPath
	{
		get
		{
			return System.IO.Path.Combine(CommonAppDataDirectory, ConfigsBackupsFolder);
		}
	}

	private static string _commonConfigPath = string.Empty;

	public static string CommonConfigPath
	{
		get
		{
			// Once built, the path is returned from the cache, so the existence check and creation
			// run only on the first read.
			if (!string.IsNullOrEmpty(_commonConfigPath)) {
				return _commonConfigPath;
			}
			string commonApplicationData = CommonAppDataDirectory;
			// The product name and Config are concatenated into one folder name, not two nested
			// folders.
			string path = string.Concat("Brirarel", ConfigFolder);
			_commonConfigPath = System.IO.Path.Combine(commonApplicationData, path);
			if (!System.IO.Directory.Exists(_commonConfigPath)) {
				// CreateDirectory also creates any missing parent folders and does not fail if the
				// folder already exists.
				System.IO.Directory.CreateDirectory(_commonConfigPath);
			}
			return _commonConfigPath;
		}
	}

	public static string ServerUpdatePath
	{
		get
		{
			// Only CommonConfigPath itself is ensured to exist; this subfolder is not created
			// here.
			return System.IO.Path.Combine(CommonConfigPath, "ServerUpdate");
		}
	}

	public static string ServerRevertPath
	{
		get
		{
			return System.IO.Path.Combine(CommonConfigPath, "ServerRevert");
		}
	}

	private static string _productDataDirectory = "";

	public static string ProductDataDirectory
	{
		get
		{
			if (_productDataDirectory == "") {
				_productDataDirectory = System.IO.Path.Combine(CommonAppDataDirectory, "Brirarel");
				if (!System.IO.Directory.Exists(_productDataDirectory)) {
					System.IO.Directory.CreateDirectory(_productDataDirectory);
				}
			}
			return _productDataDirectory;
		}
	}

	private static string _guardFilesDirectory = "";

	public static string GuardFilesDirectory
	{
		get
		{
			if (_guardFilesDirectory == "") {
				// Resolves to LocalApplicationData, then the product folder, then Configs and
				// v1.1; GetGuardFilePath places its files here.
				_guardFilesDirectory = System.IO.Path.Combine(LocalAppDataDirectory, ConfigsFolder, "v1.1");
				if (!System.IO.Directory.Exists(_guardFilesDirectory)) {
					System.IO.Directory.CreateDirectory(_guardFilesDirectory);
				}
			}
			return _guardFilesDirectory;
		}
	}

	private static string _previewImagesPath = "";

	public static string PreviewImagesPath
	{
		get
		{
			if (_previewImagesPath == "") {
				// Unlike the plan image folders, this one is only cached and never created here,
				// so code that writes to it must create it first.
				_previewImagesPath = System.IO.Path.Combine(LocalAppDataDirectory, PreviewImagesFolder);
			}
			return _previewImagesPath;
		}
	}

	private static string _plansClientImagesPath = "";

	public static string PlansClientImagesPath
	{
		get
		{
			if (_plansClientImagesPath == "") {
				// Client and configurator plan images get separate subfolders of PlansImages, each
				// created on first read.
				_plansClientImagesPath = System.IO.Path.Combine(LocalAppDataDirectory, PlansImagesFolder, "Client");
				if (!System.IO.Directory.Exists(_plansClientImagesPath)) {
					System.IO.Directory.CreateDirectory(_plansClientImagesPath);
				}
			}
			return _plansClientImagesPath;
		}
	}

	private static string _plansImagesPathConfigurator = "";

	public static string PlansImagesPathConfigurator
	{
		get
		{
			if (_plansImagesPathConfigurator == "") {
				_plansImagesPathConfigurator = System.IO.Path.Combine(LocalAppDataDirectory, PlansImagesFolder, "Configurator");
				if (!System.IO.Directory.Exists(_plansImagesPathConfigurator)) {
					System.IO.Directory.CreateDirectory(_plansImagesPathConfigurator);
				}
			}
			return _plansImagesPathConfigurator;
		}
	}

	public static string GetGuardFilePath(System.Guid id)
	{
		// The Guid is formatted in its default hyphenated form, so each id maps to exactly one
		// .Guard file in a folder that the GuardFilesDirectory getter has already created.
		return System.IO.Path.Combine(GuardFilesDirectory, string.Format("{0}.Guard", id));
	}

	public static string ServerUpdateDirectory
	{
		get
		{
			// Resolves to the same path as ServerUpdatePath, and this directory is not created
			// here either.
			return System.IO.Path.Combine(CommonConfigPath, "ServerUpdate");
		}
	}

	public static string ServerRevertDirectory
	{
		get
		{
			return System.IO.Path.Combine(CommonConfigPath, "ServerRevert");
		}
	}

	public static readonly string ArchiveFolderName = string.Format("{0}Archive", "Brirarel");

	public static void SetServerInstance(int instanceNumber)
	{
		// A zero or negative number clears the name, so ConfigDirectory falls back to the base
		// ServerConfigs folder; a value of 2 gives ServerInstance_2.
		ServerInstanceName = ((instanceNumber > 0) ? string.Format("ServerInstance_{0}", instanceNumber) : null);
	}

	public static readonly string ConfiguratorExeName = string.Concat(ProductNames.Configurator, ".exe");

	public static readonly string ClientExeName = string.Concat(ProductNames.Client, ".exe");

	/// <summary>
	/// Static initializers run in declaration order during type initialization, so this captures
	/// AppEnvironment.ExecutableDirectory once. SetTestRunOverride must be called before FileNames
	/// is first used if it is to affect these paths. This field must also stay above the fields
	/// that combine it, or they would receive null and Path.Combine would throw.
	/// </summary>
	public static readonly string ExecutableDirectoryPath = AppEnvironment.ExecutableDirectory;

	/// <summary>
	/// Reading CommonConfigPath here creates the common config folder as a side effect of first
	/// touching FileNames.
	/// </summary>
	public static readonly string AnalyticsIdPath = System.IO.Path.Combine(CommonConfigPath, "analytics.id");

	public static readonly string InitCounterPath = System.IO.Path.Combine(ExecutableDirectoryPath, "InitCounter");

	public static readonly string ServerProblemPath = System.IO.Path.Combine(ExecutableDirectoryPath, "ServerProblem.bin");

	/// <summary>
	/// ServiceConfigFileName is declared earlier in the class, so it is already set when this
	/// initializer runs.
	/// </summary>
	public static readonly string ServiceConfigPath = System.IO.Path.Combine(ExecutableDirectoryPath, ServiceConfigFileName);

	public static readonly string DisableUpnpPath = System.IO.Path.Combine(ExecutableDirectoryPath, "DisableUpnp");

	public static readonly string BrirarelNvrPath = System.IO.Path.Combine(ExecutableDirectoryPath, "BrirarelNvr");
}
