/*
 * Builds the file and folder paths used by the server and its tools by joining fixed names onto
 * three roots: the executable directory, the common application data folder and the local
 * application data folder. Server configuration files sit under ServerConfigsRootPath, which
 * depends on the trial state and on the server instance number taken from the command-line
 * provider. Many folder properties compute their path once, cache it in a private field and create
 * the directory on that first access. The configuration file paths under ServerConfigsRootPath are
 * rebuilt on every call instead.
 */
using System.IO;

public static class MacroscopPaths
{
    /// <summary>
    /// Написано при установке
    /// </summary>
    public const string UpdaterWindowsName = "mcupdw";
    /// <summary>
    /// Написано при установке
    /// Кладем пути к обновлениям
    /// </summary>
    public const string UpdaterLinuxName = "mcupdl";
    /// <summary>
    /// Расширение файла лицензии
    /// </summary>
    public const string LicenceExtension = "lic";

    public const string KeyRequestName = "McKeyRequest";
    public const string KeyName = "McKey";
    public const string ConfigBackupsFolderName = "ConfigsBackups";
    public const string EventsDatabaseFolderName = "EventsDatabase";
    public const string ServerConfigsFolderName = "ServerConfigs";
    public const string DemoServerConfigsFolderName = "DemoServerConfigs";

    /// <summary>
    /// Same text as ServerConfigsFolderName, but SingleServerConfFilePath uses it as a subfolder
    /// inside ServerConfigsRootPath rather than as part of the root's own name.
    /// </summary>
    public const string ServerConfigsDirectoryName = "ServerConfigs";
    /// <summary>
    /// Appended to a fixed prefix to form the name of the server data folder under the common
    /// application data folder (see ServerDataPath).
    /// </summary>
    public const string ConfigSuffix = "Config";        
    public const string ConfigsFolderName = "Configs";
    public const string PreviewImagesFolderName = "PreviewImages";
    public const string PlansImagesFolderName = "PlansImages";
    public const string ScriptsFolderName = "Scripts";
    public const string CloudFolderName = "Cloud";
    public const string HashesFolderName = "Hashes";

    /// <summary>
    /// Идентификатор сервера
    /// </summary>
    public const string ServerIdFileName = "ServerId";

    /// <summary>
    /// Archive folder name that depends on the server instance, so separate instances on one
    /// machine get separate archive folders.
    /// </summary>
    public static string ArchiveFolderName
    {
        get
        {
            // Once a non-blank name is cached it is returned as is, so the instance number is read
            // only on the first call.
            if (!string.IsNullOrWhiteSpace(_archiveFolderName))
            {
                return _archiveFolderName;
            }

            var number = _commandLineArgsProvider.ServerInstance;
            // A negative instance number gives the bare base name; instance 2 gives the same base
            // name with the suffix _2.
            _archiveFolderName =
                number < 0 ? $"MacroscopArchive" : $"MacroscopArchive_{number}";
            
            return _archiveFolderName;
        }
    }

    /// <summary>
    /// Not cached: the trial flag and instance folder are read on every access, so every file path
    /// built from this root follows their current values.
    /// </summary>
    public static string ServerConfigsRootPath
    {
        get
        {
            // With an expired trial the demo configuration folder is returned, and no instance
            // subfolder is added to it.
            if (AppEnvironment.IsTrialExpired)
            {
                return Path.Combine(EnvironmentHelper.GetCommonAppDataPath(), $"Macroscop{DemoServerConfigsFolderName}");
            }

            var serverConfigs = Path.Combine(EnvironmentHelper.GetCommonAppDataPath(), $"Macroscop{ServerConfigsFolderName}");

            // Without an instance the plain ServerConfigs root is used; with instance 3 the result
            // is that root plus the subfolder ServerInstance_3.
            if (ServerInstanceFolderName == null || string.IsNullOrWhiteSpace(ServerInstanceFolderName))
            {
                return serverConfigs;
            }
            return Path.Combine( serverConfigs , ServerInstanceFolderName);
        }
    }

    /// <summary>
    /// Если есть экземпляр сервера, конфигурация не в стандартном месте, а в папке ServerInstance_ номер экзмепляра.
    /// После обновления сервер должен будет запуститься, но конфигурацию не увидит. Поэтому все надо таскать за собой.
    /// Не должен быть нулл
    /// </summary>
    private static string _serverInstanceFolderName;

    /// <summary>
    /// Name of the per-instance subfolder added to ServerConfigsRootPath, or an empty string when
    /// no instance number is set.
    /// </summary>
    public static string ServerInstanceFolderName
    {
        get
        {
            if (!string.IsNullOrWhiteSpace(_serverInstanceFolderName))
            {
                return _serverInstanceFolderName;
            }

            var number = _commandLineArgsProvider.ServerInstance;
            // For a negative number the cached value is empty, which fails the check above, so the
            // provider is queried again on each call; for 5 the name ServerInstance_5 is cached
            // for good.
            _serverInstanceFolderName = number < 0 ? string.Empty : $"ServerInstance_{number}";

            return _serverInstanceFolderName;
        }
    }

    /// <summary>
    /// Путь к файлу с идентификатором сервера
    /// </summary>
    public static string ServerIdFilePath
    {
        // Like the other configuration file paths below, this is joined on each access and so
        // follows the current trial state and instance folder.
        get
        {
            return Path.Combine(ServerConfigsRootPath, ServerIdFileName);
        }
    }
    /// <summary>
    /// Состояние сервера
    /// </summary>
    public const string ServerStateConfFileName = "ServerState.SrvConf";
    public static string ServerStateConfFilePath
    {
        get
        {
            return Path.Combine(ServerConfigsRootPath, ServerStateConfFileName);
        }
    }

    /// <summary>
    /// Файл конфигурации главный. Не стоит это трогать вам
    /// </summary>
    public const string ServerConfFileName = "Server.SrvConf";
    public static string ServerConfFilePath
    {
        get
        {
            return Path.Combine(ServerConfigsRootPath, ServerConfFileName);
        }
    }

    /// <summary>
    /// Немного устаревший файл конфигурации.
    /// </summary>
    public const string SingleServerConfFileName = "SingleServerConfig.CmnConf";
    /// <summary>
    /// Путь  к SingleServerConfig.CmnConf
    /// </summary>
    public static string SingleServerConfFilePath
    {
        get
        {
            // Nests a ServerConfigs folder inside the root, giving
            // root/ServerConfigs/SingleServerConfig.CmnConf, unlike the sibling files that lie
            // directly in the root.
            return Path.Combine(ServerConfigsRootPath, ServerConfigsDirectoryName, SingleServerConfFileName);
        }
    }

    public const string ActionConfFileName = "ActionConfig.Conf";
    public static string ActionConfFilePath
    {
        get
        {
            return Path.Combine(ServerConfigsRootPath, ActionConfFileName);
        }
    }

    /// <summary>
    /// Файл конфигурации системы архива
    /// </summary>
    public const string ArchiveSystemXmlFileName = "ArchiveSystem.xml";
    /// <summary>
    /// Получить путь к файлу ArchiveSystem.xml
    /// </summary>
    public static string ArchiveSystemXmlFilePath
    {
        get
        {
            return Path.Combine(ServerConfigsRootPath, ArchiveSystemXmlFileName);
        }
    }
    /// <summary>
    /// Файл версии системы архива
    /// </summary>
    public const string ArchiveSystemVersionFileName = "ArchiveSystem.ver";
    public static string ArchiveSystemVersionFilePath
    {
        get
        {
            return Path.Combine(ServerConfigsRootPath, ArchiveSystemVersionFileName);
        }
    }
    /// <summary>
    /// Файл информации о состоянии (дисках архива) сервера.
    /// </summary>
    public const string ArchiveSystemStateFileName = "ArchiveSystem.state";
    /// <summary>
    /// Получить путь к файлу информации о состоянии (дисках архива) сервера. "ArchiveSystem.state"
    /// </summary>
    public static string ArchiveSystemStateFilePath
    {
        get
        {
            return Path.Combine(ServerConfigsRootPath, ArchiveSystemStateFileName);
        }
    }
    /// <summary>
    /// ArchiveSystemReplication.xml
    /// </summary>
    public const string ArchiveReplicationXmlFileName = "ArchiveSystemReplication.xml";
    public static string ArchiveReplicationXmlFilePath
    {
        get
        {
            return Path.Combine(ServerConfigsRootPath, ArchiveReplicationXmlFileName);
        }
    }


    /// <summary>
    /// Конфигурация локального диска (архивного) "ArchiveSystem.conf"
    /// </summary>
    public const string ArchiveSystemConfFileName = "ArchiveSystem.conf";
    public static string ArchiveSystemConfFilePath
    {
        get
        {
            return Path.Combine(ServerConfigsRootPath, ArchiveSystemConfFileName);
        }
    }

    public const string ArchiveLogicDriveXmlFileName = "ArchiveLogicDrive.xml";

    public const string LicenceFileName = "licence.lic";
    public static string LicenceFilePath
    {
        get
        {
            return Path.Combine(ServerConfigsRootPath, LicenceFileName);
        }
    }

    public const string SchedulePoolConfFileName = "SchedulePoolVer2_3.conf";
    public static string SchedulePoolConfFilePath
    {
        get
        {
            return Path.Combine(ServerConfigsRootPath, SchedulePoolConfFileName);
        }
    }

    public const string InitCounterFileName = "InitCounter";
    public const string NetworkInitProblemsDetectorFileName = "NetworkServerInitProblemsDetector";


    public static readonly string ServiceConfigFileName = "MacroscopService.cfg";

    public const string DisableUpnpFileName = "DisableUpnp";

    public const string MacroscopNvrFileName = "MacroscopNvr";

    public const string AnalyticsIdFileName = "analytics.id";

    public static readonly string ConfiguratorExeName = $"{ComponentNames.Configurator}.exe";

    public static readonly string SecondaryExeName = $"{ComponentNames.ClientComponentName}.exe";

    /// <summary>
    /// Supplies the server instance number read by ArchiveFolderName and ServerInstanceFolderName.
    /// </summary>
    private static readonly CommandLineArgsProvider _commandLineArgsProvider = new CommandLineArgsProvider();

    /// <summary>
    /// These static readonly paths are computed once when the type is initialized, in textual
    /// order, and never change afterwards.
    /// </summary>
    public static readonly string ExecutableDirectory = AppEnvironment.ExecutableDirectory;
    /// <summary>
    /// Reading ServerDataPath here means the server data folder is created as soon as this class is
    /// first initialized, not only when a caller asks for it.
    /// </summary>
    public static readonly string AnalyticsIdFilePath = Path.Combine(ServerDataPath, AnalyticsIdFileName);
    public static readonly string InitCounterFilePath = Path.Combine(ExecutableDirectory, InitCounterFileName);
    public static readonly string NetworkInitProblemsDetectorFilePath = Path.Combine(ExecutableDirectory, NetworkInitProblemsDetectorFileName);
    /// <summary>
    /// ServerProblemFileName is a constant declared below; constants are resolved at compile time,
    /// so the later declaration does not matter here.
    /// </summary>
    public static readonly string ServerProblemFilePath = Path.Combine(ExecutableDirectory, ServerProblemFileName);
    public static readonly string ServiceConfigFilePath = Path.Combine(ExecutableDirectory, ServiceConfigFileName);
    public static readonly string DisableUpnpFilePath = Path.Combine(ExecutableDirectory, DisableUpnpFileName);
    public static readonly string MacroscopNvrFilePath = Path.Combine(ExecutableDirectory, MacroscopNvrFileName);

    public const string ServerProblemFileName = "ServerProblem.bin";

    public const string StandaloneConfiguratorExchangeFileName = "scexchange.bin";
    public const string IcExchangeFileName = "icexchange.bin";
    public const string StatusWndExchangeFileName = "statuswndcexchange.bin";

    /// <summary>
    /// Путь к папке с кодом сервера и скриптами
    /// </summary>
    public static readonly string ScriptsPath = Path.Combine(ExecutableDirectory, ScriptsFolderName);


    private static string _archiveFolderName;

    /// <summary>
    /// An empty string marks the value as not yet computed; the getter below fills it on first use.
    /// </summary>
    private static string _macroscopAppDataPath = "";

    /// <summary>
    /// Возвоащет путь к папке, где будет лежать папка с конфигурацией
    /// </summary>
    public static string MacroscopAppDataPath
    {
        get
        {
            if (string.IsNullOrEmpty(_macroscopAppDataPath))
            {
                // Sits under the folder given by EnvironmentHelper.GetLocalAppDataPath, unlike the
                // server paths, which use the common application data folder.
                _macroscopAppDataPath = Path.Combine(EnvironmentHelper.GetLocalAppDataPath(), "Macroscop");
            }
            return _macroscopAppDataPath;
        }
    }

    public static string CommonAppDataPath => EnvironmentHelper.GetCommonAppDataPath();

    /// <summary>
    /// Computed on each access and, unlike the cached folders, the backups folder is not created
    /// here.
    /// </summary>
    public static string ConfigsBackupsPath => Path.Combine(CommonAppDataPath, ConfigBackupsFolderName);

    private static string _serverDataPath = string.Empty;

    /// <summary>
    /// Папка с данными сервера
    /// </summary>
    public static string ServerDataPath
    {
        get
        {
            if (!string.IsNullOrEmpty(_serverDataPath))
            {
                return _serverDataPath;
            }
            
            // The folder name is the fixed prefix followed by ConfigSuffix; the result is cached
            // and reused by the update, revert, cloud and analytics paths.
            _serverDataPath = Path.Combine(CommonAppDataPath, $"Macroscop{ConfigSuffix}");

            // The directory is created only on the first computation; if it is deleted later, the
            // cached path is still returned and nothing recreates it.
            if (!System.IO.Directory.Exists(_serverDataPath))
            {
                System.IO.Directory.CreateDirectory(_serverDataPath);
            }
            return _serverDataPath;
        }
    }

    /// <summary>
    /// Yields the same path as ServerUpdateFolderPath below.
    /// </summary>
    public static string ServerUpdatePath => Path.Combine(ServerDataPath, "ServerUpdate");

    /// <summary>
    /// Yields the same path as ServerRevertFolderPath below.
    /// </summary>
    public static string ServerRevertPath => Path.Combine(ServerDataPath, "ServerRevert");

    /// <summary>
    /// Путь по умолчанию к файлу с конфигурацией объектного хранилища
    /// </summary>
    public static string CloudConfigFilePath => Path.Combine(ServerDataPath, CloudFolderName, "CloudConfig.json");
    /// <summary>
    /// Путь по умолчанию к файлу с конфигурацией функции ИИ "Отправка по почте" экземпляра сервера наблюдения
    /// </summary>
    public static string CloudEmailConfigFilePath => Path.Combine(ServerDataPath, CloudFolderName, "CloudEmailConfig.json");

    private static string _macroscopFolderPath = "";

    /// <summary>
    /// Папка Macroscop в общих данных приложений
    /// </summary>
    public static string MacroscopFolderPath
    {
        get
        {
            // Lives under the common application data folder, whereas MacroscopAppDataPath uses
            // the local one; the folder is created on first access.
            if (_macroscopFolderPath == "")
            {
                _macroscopFolderPath = Path.Combine(CommonAppDataPath, "Macroscop");
                if (!System.IO.Directory.Exists(_macroscopFolderPath))
                {
                    System.IO.Directory.CreateDirectory(_macroscopFolderPath);
                }
            }

            return _macroscopFolderPath;
        }
    }

    private static string _configuratorTempPath = string.Empty;
    /// <summary>
    /// Для мультимонитора и т.д.
    /// </summary>
    public static string ConfiguratorTempPath
    {
        get
        {
            if (!string.IsNullOrEmpty(_configuratorTempPath))
            {
                return _configuratorTempPath;
            }
            // Nested in the Configs folder under a fixed v1.1 subfolder and cached separately from
            // ConfigsPath; CreateDirectory also makes any missing parent folders, including
            // Configs.
            _configuratorTempPath = Path.Combine(MacroscopAppDataPath, ConfigsFolderName, "v1.1");
            if (!System.IO.Directory.Exists(_configuratorTempPath))
            {
                System.IO.Directory.CreateDirectory(_configuratorTempPath);
            }

            return _configuratorTempPath;
        }
    }

    private static string _previewImagesPath = "";
    public static string PreviewImagesPath
    {
        get
        {
            // Unlike the neighbouring folder properties, this one only builds the path and does
            // not create the folder, so a caller writing there must create it first.
            if (_previewImagesPath == "")
            {
                _previewImagesPath = Path.Combine(MacroscopAppDataPath, PreviewImagesFolderName);
            }
            return _previewImagesPath;
        }
    }


    private static string _plansImagesClientPath = "";
    public static string PlansImagesClientPath
    {
        get
        {
            if (_plansImagesClientPath == "")
            {
                // Client and Configurator plan images are kept in separate subfolders of the same
                // PlansImages folder.
                _plansImagesClientPath = Path.Combine(MacroscopAppDataPath, PlansImagesFolderName, "Client");
                if (!System.IO.Directory.Exists(_plansImagesClientPath))
                {
                    System.IO.Directory.CreateDirectory(_plansImagesClientPath);
                }
            }
            return _plansImagesClientPath;
        }
    }

    private static string _plansImagesPathConfigurator = "";
    public static string PlansImagesPathConfigurator
    {
        get
        {
            if (_plansImagesPathConfigurator == "")
            {
                // Same layout as PlansImagesClientPath, with the Configurator subfolder instead of
                // Client.
                _plansImagesPathConfigurator = Path.Combine(MacroscopAppDataPath, PlansImagesFolderName, "Configurator");
                if (!System.IO.Directory.Exists(_plansImagesPathConfigurator))
                {
                    System.IO.Directory.CreateDirectory(_plansImagesPathConfigurator);
                }
            }
            return _plansImagesPathConfigurator;
        }
    }

    private static string _configsPath = string.Empty;

    public static string ConfigsPath
    {
        get
        {
            if (!string.IsNullOrEmpty(_configsPath))
            {
                return _configsPath;
            }

            // Built under MacroscopAppDataPath, so it is also the parent of ConfiguratorTempPath
            // and HashesPath.
            _configsPath = Path.Combine(MacroscopAppDataPath, ConfigsFolderName);

            if (!System.IO.Directory.Exists(_configsPath))
            {
                System.IO.Directory.CreateDirectory(_configsPath);
            }

            return _configsPath;
        }
    }

    private static string _hashesPath = string.Empty;
    public static string HashesPath
    {
        get
        {
            if (!string.IsNullOrEmpty(_hashesPath))
            {
                return _hashesPath;
            }

            // Goes through ConfigsPath, so the first access also makes sure the Configs folder
            // exists.
            _hashesPath = Path.Combine(ConfigsPath, HashesFolderName);

            if (!System.IO.Directory.Exists(_hashesPath))
            {
                System.IO.Directory.CreateDirectory(_hashesPath);
            }

            return _hashesPath;
        }
    }

    private static string _hashesDataPath = string.Empty;

    public static string HashesDataPath
    {
        get
        {
            if (!string.IsNullOrEmpty(_hashesDataPath))
            {
                return _hashesDataPath;
            }

            // The root is captured at the first access, so a later change of trial state or
            // instance does not move this folder, unlike the file paths that call
            // ServerConfigsRootPath each time.
            _hashesDataPath = Path.Combine(ServerConfigsRootPath, HashesFolderName);

            if (!System.IO.Directory.Exists(_hashesDataPath))
            {
                System.IO.Directory.CreateDirectory(_hashesDataPath);
            }

            return _hashesDataPath;
        }
    }

    public static string ServerUpdateFolderPath => Path.Combine(ServerDataPath, "ServerUpdate");

    public static string ServerRevertFolderPath => Path.Combine(ServerDataPath, "ServerRevert");
}
