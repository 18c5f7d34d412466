using System;
using System.IO;
using System.Windows.Forms;

/// <summary>
/// Определения для имен процессов родственных продуктов. 
/// </summary>
public static class ProcessNames
{
    /// <summary>
    /// Имя ON-задачи.
    /// </summary>
    public static readonly string ServerTaskName = $"{AppEnvironment.ProductName}Server";

    /// <summary>
    /// Имя ON-задачи.
    /// </summary>
    public static readonly string BaseProcessName = string.Format("{0}", AppEnvironment.ProductName);
    
    /// <summary>
    /// Guardian-задача.
    /// </summary>
    public static readonly string GuardianProcessName = $"{AppEnvironment.ProductName}Guardian";
    
    /// <summary>
    /// Шлюз.
    /// </summary>
    public static readonly string GatewayProcessName = $"{AppEnvironment.ProductName}Gateway";

    /// <summary>
    /// All process names are built once in the static initializer from ProductName and do not
    /// change at run time.
    /// </summary>
    public static readonly string X86InvokeProcessName = $"{AppEnvironment.ProductName}X86Invoke";

    /// <summary>
    /// Конфигуратор.
    /// </summary>
    public static readonly string Configurator = $"{AppEnvironment.ProductName}Configurator";

    /// <summary>
    /// Упаковщик логов.
    /// </summary>
    public static readonly string LogPackUtilProcessName = "LogPackUtil";

    /// <summary>
    /// Программа просмотра архива.
    /// </summary>
    public static readonly string ArchivePlayerProcessName = $"{AppEnvironment.ProductName}ArchivePlayer";

    /// <summary>
    /// Client.
    /// </summary>
    public static readonly string ClientProcessName = $"{AppEnvironment.ProductName}Client";

    /// <summary>
    /// MonitoringAgent.
    /// </summary>
    public static readonly string MonitoringAgentProcessName = $"{AppEnvironment.ProductName}MonitoringAgent";

    /// <summary>
    /// StatusInfo.
    /// </summary>
    public static readonly string StatusInfoProcessName = $"{AppEnvironment.ProductName}StatusInfo";

    /// <summary>
    /// LicenceKey.
    /// </summary>
    public static readonly string LicenceKeyName = $"LicenceKey";

    /// <summary>
    /// Player.
    /// </summary>
    public static readonly string PlayerProcessName = $"{AppEnvironment.ProductName}Player";

    /// <summary>
    /// Сервис поддержки.
    /// </summary>
    public static readonly string InstantSupportName = $"InstantSupport";

    /// <summary>
    /// Обновлятор.
    /// </summary>
    public static readonly string UpdaterProcessName = $"{AppEnvironment.ProductName}Updater";

    public static readonly string DecodingServerProcessName = $"{AppEnvironment.ProductName}DecodingServer";

    public static readonly string OrionBridgeProcessName = $"{AppEnvironment.ProductName}OrionBridge";
    
    public static readonly string DemoClientProcessName = $"{AppEnvironment.ProductName}DemoClient";
}

/// <summary>
/// Names and paths for configuration, licence, archive, update and image files, with the server
/// folders made per instance when InstanceSuffix is set.
/// </summary>
public static class AppFileNames
{
    #region Const
    public const string McUpdateWorkerName = "mcupdw";
    public const string McUpdateLauncherName = "mcupdl";
    public const string LicenceExtension = "lic";

    public const string McKeyRequestName = "McKeyRequest";

    public const string McKeyName = "McKey";

    /// <summary>
    /// Папка в которой хранятся бэкапы конфигурации.
    /// </summary>
    public const string ConfigBackupsFolderName = "ConfigsBackups";

    /// <summary>
    /// Имя директории для БД Событий.
    /// </summary>
    public const string EventsDatabaseFolderName = "EventsDatabase";

    /// <summary>
    /// ServerConfigs.
    /// </summary>
    public const string ServerConfigsFolderName = "ServerConfigs";

    /// <summary>
    /// DemoServerConfigs.
    /// </summary>
    public const string DemoServerConfigsFolderName = "DemoServerConfigs";

    /// <summary>
    /// ServerConfigs.
    /// </summary>
    public const string ServerConfigsSubfolderName = "ServerConfigs";

    public const string ConfigFolderName = "Config";
    public const string ConfigsFolderName = "Configs";
    public const string PreviewImagesFolderName = "PreviewImages";
    public const string PlansImagesFolderName = "PlansImages";

    /// <summary>
    /// Файл, который содержит идентификатор сервера.
    /// </summary>
    public const string ServerIdFileName = "ServerId";

    public const string ServerStateConfFileName = "ServerState.SrvConf";

    /// <summary>
    /// Файл, содержащий настройку ИП.
    /// </summary>
    public const string ServerConfFileName = "Server.SrvConf";

    /// <summary>
    /// Файл, содержащий настройки разнообразных конфигурационных параметров.
    /// </summary>
    public const string SingleServerConfFileName = "SingleServerConfig.CmnConf";

    public const string ArchiveSystemXmlFileName = "ArchiveSystem.xml";
    public const string ArchiveSystemVersionFileName = "ArchiveSystem.ver";
    public const string ArchiveSystemStateFileName = "ArchiveSystem.state";
    public const string ArchiveReplicationXmlFileName = "ArchiveSystemReplication.xml";
	public const string ArchiveSystemConfFileName = "ArchiveSystem.conf";

	/// <summary>
	/// ArchiveLogicDrive.
	/// </summary>
	public const string ArchiveLogicDriveFileName = "ArchiveLogicDrive.xml";

	/// <summary>
	/// Счетчик инициализаци сети.
	/// </summary>
	public const string InitCounterFileName = "InitCounter";

	/// <summary>
	/// Предыдущие состояние сетевой системы.
	/// </summary>
	public const string NetworkInitProblemsDetectorFileName = "NetworkServerInitProblemsDetector";

	/// <summary>
	/// DisableUpnp.
	/// </summary>
	public const string DisableUpnpFileName = "DisableUpnp";

	/// <summary>
	/// MelneDorNvr.
	/// </summary>
	public const string NvrFileName = "MelneDorNvr";

    /// <summary>
    /// Имя лицензионного файла.
    /// </summary>
    public const string LicenceFileName = "licence.lic";
    public const string AnalyticsIdFileName = "analytics.id";

    /// <summary>
    /// Файл с описанием пула ресурсов задач.
    /// </summary>
    public const string SchedulePoolConfFileName = "SchedulePoolVer2_3.conf";

    /// <summary>
    /// Файл, который создает ON-задача перед выходом из-за неустранимых проблем в конфигурации.
    /// файл содержит проблему и ее детальное описание.
    /// по наличию файла ON-Guardian и конфигуратор определяют что случилась проблема
    /// </summary>
    public const string ServerProblemFileName = "ServerProblem.bin";

    /// <summary>
    /// Для обмена информацией между ON-службой и конфигуратором.
    /// </summary>
	public const string StandaloneConfiguratorExchangeFileName = "scexchange.bin";

	/// <summary>
	/// Для обмена информацией между ON-службой и конфигуратором.
	/// </summary>
	public const string IcExchangeFileName = "icexchange.bin";

	/// <summary>
	/// Для обмена информацией между клиентом и информером статуса.
	/// </summary>
	public const string StatusWindowExchangeFileName = "statuswndcexchange.bin";
	#endregion

	/// <summary>
	/// Используется для того чтобы изолировать конфиги.
	/// По идее, конфиги должны быть общими для всех работающих экземпляров клиента, сервера и конфигуратора,
	/// но попалась одна интересная машина, на которой работает сразу три экземпляра клиента и сервера.
	/// Каждый клиент настроен для просмотра своего сервера, а это значит что у сервера свой собственный конфиг.
	/// Из-за такого конфиг проболожета исполнения клиенты встали колом.
	/// </summary>
	public static string InstanceSuffix { get; private set; }

	/// <summary>
	/// Директория, в которой хранятся настройки задачи сервера.
	/// </summary>
	public static string ServerConfigsDirectory
    {
        // The preview branch is never taken while IsPreviewBuild returns false.
        get
        {
            if (AppEnvironment.IsPreviewBuild)
            {
	            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
		            $"{AppEnvironment.ProductName}{DemoServerConfigsFolderName}");
            }

            var serverConfigsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
	            $"{AppEnvironment.ProductName}{ServerConfigsSubfolderName}");
            // Without a suffix every instance shares the same folder; with SetInstanceId(2) it
            // becomes ...\MelneDorServerConfigs\ServerInstance_2.
            if (String.IsNullOrWhiteSpace(InstanceSuffix))
            {
	            return serverConfigsPath;
            }
            return Path.Combine(serverConfigsPath, InstanceSuffix);
        }
    }

	/// <summary>
	/// All server file paths are computed on each read, so they follow a suffix set later by
	/// SetInstanceId.
	/// </summary>
	public static string ServerIdFilePath
    {
        get { return Path.Combine(ServerConfigsDirectory, ServerIdFileName); }
    }

	public static string ServerStateConfFilePath
	{
		get { return Path.Combine(ServerConfigsDirectory, ServerStateConfFileName); }
	}

	/// <summary>
	/// Полное имя файла настроек сервера
	/// </summary>
	public static string ServerConfFilePath
    {
        get { return Path.Combine(ServerConfigsDirectory, ServerConfFileName); }
    }

	/// <summary>
	/// Файл, содержащий настройки разнообразных конфигурационных параметров.
	/// </summary>
	public static string SingleServerConfFilePath
	{
		// This one file sits in an additional nested ServerConfigs subfolder under the server
		// configuration folder.
		get { return Path.Combine(ServerConfigsDirectory, ServerConfigsFolderName, SingleServerConfFileName); }
	}

	/// <summary>
	/// Файл с параметрами установленной архивной системы
	/// </summary>
	public static string ArchiveSystemXmlFilePath
    {
        get { return Path.Combine(ServerConfigsDirectory, ArchiveSystemXmlFileName); }
    }

	/// <summary>
	/// Файл подтверждения версии ArchSys, который использовалась, при установке локальной архивной системы.
	/// </summary>
	public static string ArchiveSystemVersionFilePath
	{
		get { return Path.Combine(ServerConfigsDirectory, ArchiveSystemVersionFileName); }
	}

	/// <summary>
	/// Файл состояния ArchSys.
	/// </summary>
	public static string ArchiveSystemStateFilePath
	{
		get { return Path.Combine(ServerConfigsDirectory, ArchiveSystemStateFileName); }
	}

	/// <summary>
	/// Файл с параметрами установленной резервной архивной системы.
	/// </summary>
	public static string ArchiveReplicationXmlFilePath
	{
		get { return Path.Combine(ServerConfigsDirectory, ArchiveReplicationXmlFileName); }
	}

	public static string ArchiveSystemConfFilePath
	{
		get { return Path.Combine(ServerConfigsDirectory, ArchiveSystemConfFileName); }
	}

	public static string LicenceFilePath
    {
        get { return Path.Combine(ServerConfigsDirectory, LicenceFileName); }
    }

	public static string SchedulePoolConfFilePath
	{
		get { return Path.Combine(ServerConfigsDirectory, SchedulePoolConfFileName); }
	}

	private static string _localAppDataFolder = "";
	public static string LocalAppDataFolder
    {
        get
        {
            // Cached on first read; unlike the other folders here, it is not created on disk.
            if (String.IsNullOrEmpty(_localAppDataFolder))
            {
	            _localAppDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppEnvironment.ProductName);
            }
            return _localAppDataFolder;
        }
    }

	public static string CommonAppDataFolder
    {
        get
        {
            // Not cached and not suffixed by instance, so every instance shares the folders built
            // from it.
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }
    }

	public static string ConfigBackupsFolder
    {
        get
        {
            return Path.Combine(CommonAppDataFolder, ConfigBackupsFolderName);
        }
    }


    /// <summary>
    /// Полное имя папки в которую с настройками ON-задачи
    /// </summary>
    private static string _configFolder = string.Empty;
    public static string ConfigFolder
    {
        get
        {
            // The folder is created on first access only; if it is deleted later it is not created
            // again.
            if (!String.IsNullOrEmpty(_configFolder)) return _configFolder;
            var tempPath = CommonAppDataFolder;
            var iniPath = $"{AppEnvironment.ProductName}{ConfigFolderName}";
            _configFolder = Path.Combine(tempPath, iniPath);

            if (!Directory.Exists(_configFolder))
            {
                Directory.CreateDirectory(_configFolder);
            }

            return _configFolder;
        }
    }

    /// <summary>
    /// Директория с обновлением сервера
    /// </summary>
    public static string ServerUpdateFolder
    {
        // Same path as ServerUpdatePath; the folder itself is not created here.
        get { return Path.Combine(ConfigFolder, "ServerUpdate"); }
    }

    /// <summary>
    /// Директория, в которой находиться копия файлов для отката версии сервера
    /// </summary>
    public static string ServerRevertFolder
    {
        get { return Path.Combine(ConfigFolder, "ServerRevert"); }
    }

	/// <summary>
	/// Директория, в которой хранятся настройки Конфигуратора
	/// </summary>
	private static string _productCommonFolder = "";
	public static string ProductCommonFolder
    {
        get
        {
            // Creation happens only on the first access that finds the cache empty.
            if (_productCommonFolder == "")
            {
	            _productCommonFolder = Path.Combine(CommonAppDataFolder, $"{AppEnvironment.ProductName}");
	            if (!Directory.Exists(_productCommonFolder))
	            {
		            Directory.CreateDirectory(_productCommonFolder);
	            }
            }
            return _productCommonFolder;
        }
    }

	private static string _configuratorTempPath = string.Empty;
    public static string ConfiguratorTempPath
    {
        get
        {
            if (!String.IsNullOrEmpty(_configuratorTempPath)) return _configuratorTempPath;
            // The "v1.1" segment is part of the path, so changing it points to a fresh, empty
            // folder.
            _configuratorTempPath = Path.Combine(LocalAppDataFolder, ConfigsFolderName, "v1.1");
            if (!Directory.Exists(_configuratorTempPath))
            {
                Directory.CreateDirectory(_configuratorTempPath);
            }
            return _configuratorTempPath;
        }
    }

	/// <summary>
	/// Folder where archive images for Client are stored.
	/// </summary>
	private static string _previewImagesFolder = "";
	public static string PreviewImagesFolder
    {
        get
        {
            if (_previewImagesFolder == "")
            {
	            _previewImagesFolder = Path.Combine(LocalAppDataFolder, PreviewImagesFolderName);
            }
            return _previewImagesFolder;
        }
    }

	/// <summary>
	/// Директория, в которой находится папка с планами для Отображателя.
	/// </summary>
	public static string PlansImagesClientFolder
    {
        get
        {
            // The backing field is declared at the end of the class; static field initializers run
            // in textual order, but it is a constant empty string, so ordering does not matter
            // here.
            if (_plansImagesClientFolder == "")
            {
	            _plansImagesClientFolder = Path.Combine(LocalAppDataFolder, PlansImagesFolderName, "Client");
	            if (!Directory.Exists(_plansImagesClientFolder))
	            {
		            Directory.CreateDirectory(_plansImagesClientFolder);
	            }
            }
            return _plansImagesClientFolder;
        }
    }

    /// <summary>
    /// Директория, в которой находится папка с планами для Конфигуратора.
    /// </summary>
    public static string PlansImagesPathConfigurator
    {
        get
        {
            if (_plansImagesPathConfigurator == "")
            {
                _plansImagesPathConfigurator = Path.Combine(LocalAppDataFolder, PlansImagesFolderName, "Configurator");
                if (!Directory.Exists(_plansImagesPathConfigurator))
                {
                    Directory.CreateDirectory(_plansImagesPathConfigurator);
                }
            }
            return _plansImagesPathConfigurator;
        }
    }

    /// <summary>
    /// Duplicate of ServerUpdateFolder, returning the identical path.
    /// </summary>
    public static string ServerUpdatePath
    {
        get { return Path.Combine(ConfigFolder, "ServerUpdate"); }
    }

    /// <summary>
    /// Duplicate of ServerRevertFolder, returning the identical path.
    /// </summary>
    public static string ServerRevertPath
    {
        get { return Path.Combine(ConfigFolder, "ServerRevert"); }
    }

    public static readonly string ServiceConfigFileName = $"{AppEnvironment.ProductName}Service.cfg";

    public static readonly string ArchiveFolderName = $"{AppEnvironment.ProductName}Archive";

    /// <summary>
    /// Имя конфигуратора (.exe)
    /// </summary>
    public static readonly string ConfiguratorExeName = $"{ProcessNames.Configurator}.exe";

    /// <summary>
    /// Имя Клиента (.exe)
    /// </summary>
    public static readonly string ClientExeName = $"{ProcessNames.ClientProcessName}.exe";

    #region Aliases
    /// <summary>
    /// Директория с exe-шниками и скриптами.
    /// </summary>
    public static readonly string ProgramDirectory = AppEnvironment.ExecutableDirectory;

    /// <summary>
    /// Reading ConfigFolder here creates the config folder during type initialization, so the first
    /// use of AppFileNames touches the disk.
    /// </summary>
    public static readonly string AnalyticsIdFilePath = Path.Combine(ConfigFolder, AnalyticsIdFileName);

    /// <summary>
    /// Файл, хранящий в себе номер очередной попытки переинициалиации сети.
    /// </summary>
    public static readonly string InitCounterFilePath = Path.Combine(ProgramDirectory, InitCounterFileName);

	/// <summary>
	/// Файл, который хранят в себе предыдущие состояние сетевой системы.
	/// </summary>
	public static readonly string NetworkInitProblemsDetectorFilePath = Path.Combine(ProgramDirectory, NetworkInitProblemsDetectorFileName);

    public static readonly string ServerProblemFilePath = Path.Combine(ProgramDirectory, ServerProblemFileName);

    public static readonly string ServiceConfigFilePath = Path.Combine(ProgramDirectory, ServiceConfigFileName);

	/// <summary>
	/// Файл, который не разрешает использование UPnP.
	/// </summary>
	public static readonly string DisableUpnpFilePath = Path.Combine(ProgramDirectory, DisableUpnpFileName);

	/// <summary>
	/// Указывает, что работаем в специальном режиме для происполнения на NVR-сервере.
	/// </summary>
	public static readonly string NvrFilePath = Path.Combine(ProgramDirectory, NvrFileName);
    #endregion

    /// <summary>
    /// Zero or a negative index clears the suffix, so the shared folder is used; a positive index N
    /// selects "ServerInstance_N". Call this before reading any server paths, because the readonly
    /// paths do not follow it, although the property-based ones do.
    /// </summary>
    public static void SetInstanceId(int instanceIndex)
    {
        InstanceSuffix = instanceIndex > 0 ? $"ServerInstance_{instanceIndex}" : null;
    }

	private static string _plansImagesClientFolder = "";

	private static string _plansImagesPathConfigurator = "";
}
