/*
 * Gathers server-wide configuration: archive and network drives, events storage, RTSP, ONVIF and
 * gateway settings, SSL, UPnP, multicast, push, watchdog and external synchronization options.
 * GetDefaultServerSettings builds a fresh instance. When the drive service reports a system drive,
 * it also adds one archive drive entry for that drive. After deserialization, a hook compares the
 * stored schema version with the current one. Data with no version, or an older one, has null or
 * zero fields reset to defaults, and the legacy dictionary of archive drives is moved into the
 * list. Data at or above the current version skips those repairs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using Gardalor.Security;

namespace Gardalor.Config
{
    [Serializable]
    [GardalorSerializable]
    [Schema(1)]
    public class ServerSettings : IOrdinalProvider
    {
        /// <summary>
        /// Схема, сохраненная сервером, может отличаться от схемы, актуальной на данный момент
        /// </summary>
        [OptionalField]
        int _actualSchemaVersion = SchemaVersionExtensions.GetSchemaVersion(typeof(ServerSettings));
        /// <summary>
        /// There is no setter: only the field initializer and the deserialization hook assign this
        /// field. After the hook it always equals the current value from GetSchemaVersion.
        /// </summary>
        public int ActualSchemaVersion
        {
            get { return _actualSchemaVersion; }
        }

        /// <summary>
        /// Идентификатор версии серверных настроек
        /// </summary>
        [OptionalField]
        private Guid versionId;
        public Guid VersionId
        {
            get { return versionId; }
            set { versionId = value; }
        }
        
        /// <summary>
        /// Устарело. Dictionary корректно не работает под mono
        /// </summary>
        [Obsolete("Не используйте более данное поле. Dictionary корректно не работает под mono", false)]
        [OptionalField]
        public Dictionary<String, ArchiveDriveSettings> archiveDrives;

        /// <summary>
        /// Настройки архивных дисков
        /// </summary>
        [OptionalField]
        public List <ArchiveDriveSettings> archiveDrivesList = new List <ArchiveDriveSettings>();

        /// <summary>
        /// Список сетевых дисков для подключения
        /// </summary>
        public List<NetworkDriveSettings> networkDrives = new List<NetworkDriveSettings>();
        
       
        /// <summary>
        /// Порт сервера. Устарело, порт хранится в CommonConfig
        /// </summary>
#pragma warning disable 0618 //отключааем сообщения об использовании устаревших сущностей
        [Obsolete("Теперь порт хранится только в CommonConfig")]
        private int serverPort = 0;
        /// <summary>
        /// There is no setter, so only code inside this class assigns the field:
        /// GetDefaultServerSettings does, and so does the hook, which replaces 0 with
        /// HttpHelper.DefaultPort on the repair path.
        /// </summary>
        public int ServerPort
        {
            get { return serverPort; }
        }
#pragma warning restore 0618
        
        // SSL-порт сервера. Устарело, порт хранится в CommonConfig
        [OptionalField]
        [Obsolete("Теперь ssl порт хранится только в CommonConfig")]
        private int sslServerPort;
        public int SslServerPort
        {
            get { return sslServerPort; }
            set { sslServerPort = value; }
        }

        [OptionalField]
        private SslCertificate _sslCertificate;
        public SslCertificate SslCertificate
        {
            get { return _sslCertificate; }
            set { _sslCertificate = value; }
        }

        /// <summary>
        /// Запускается ли сервер не от имени системной учетной записи
        /// </summary>
        private bool isServerRunNotAsSystem = false;
        public bool IsServerRunNotAsSystem
        {
            get { return isServerRunNotAsSystem; }
            set { isServerRunNotAsSystem = value; }
        }

        /// <summary>
        /// Настройки сохранения событий
        /// </summary>
        private EventsSaveSettings eventsSaveSettings = new EventsSaveSettings();
        public EventsSaveSettings EventsSaveSettings
        {
            get { return eventsSaveSettings; }
            set { eventsSaveSettings = value; }
        }

        /// <summary>
        /// Параметры работы RTSP сервера
        /// </summary>
        private RTSPServerSettings rtspServerSettings = new RTSPServerSettings();
        public RTSPServerSettings RtspServerSettings
        {
            get { return rtspServerSettings; }
            set { rtspServerSettings = value; }
        }
        
        /// <summary>
        /// Параметры работы ONVIF сервера
        /// </summary>
        [OptionalField]
        private OnvifServerSettings _onvifServerSettings = new OnvifServerSettings(false, "onvif");
        public OnvifServerSettings OnvifServerSettings
        {
            get
            {
                return _onvifServerSettings;
            }
            set
            {
                _onvifServerSettings = value;
            }
        }

        /// <summary>
        /// Разрешить ли пользователю изменять конечный путь для архива
        /// </summary>
        private bool isArchivePathChangeable = false;
        public bool IsArchivePathChangeable
        {
            get { return isArchivePathChangeable; }
            set { isArchivePathChangeable = value; }
        }

        /// <summary>
        /// Разрешить ли пользователю изменять параметр задающий лимит по размеру архива в днях
        /// </summary>
        private bool isMaxArchiveSizeInDaysChangeable = false;
        public bool IsMaxArchiveSizeInDaysChangeable
        {
            get { return isMaxArchiveSizeInDaysChangeable; }
            set { isMaxArchiveSizeInDaysChangeable = value; }
        }

        /// <summary>
        /// Максимальный размер архива в днях
        /// </summary>
        private int maxArchiveSizeInDays = 3650;
        public int MaxArchiveSizeInDays
        {
            get { return maxArchiveSizeInDays; }
            set { maxArchiveSizeInDays = value; }
        }

        /// <summary>
        /// Используемая на сервере редакция программы
        /// </summary>
        [OptionalField]
        private BrirarelEditions macroscopEdition;
        public BrirarelEditions MacroscopEdition
        {
            get { return macroscopEdition; }
            set { macroscopEdition = value; }
        }

        /// <summary>
        /// Использовать ли UPNP
        /// </summary>
        [OptionalField]
        private bool? isUseUpnp = true;
        /// <summary>
        /// Exposed as bool?, so a null stored here reaches callers. The hook replaces null with
        /// true only on the repair path for older data.
        /// </summary>
        public bool? IsUseUpnp
        {
            get { return isUseUpnp; }
            set { isUseUpnp = value; }
        }

        /// <summary>
        /// Разрешать ли открытие портов
        /// </summary>
        [OptionalField]
        private bool? isPortOpeningEnable = true;
        public bool? IsPortOpeningEnable
        {
            get { return isPortOpeningEnable; }
            set { isPortOpeningEnable = value; }
        }

        /// <summary>
        /// Настройки шлюза облачного сервера и мобильных устройств
        /// </summary>
        [OptionalField]
        private GatewaySettings gatewaySettings = new GatewaySettings();
        public GatewaySettings GatewaySettings
        {
            get { return gatewaySettings; }
            set { gatewaySettings = value; }
        }

        /// <summary>
        /// Разрешена ли автоматизированная установка обновлений клиентом
        /// </summary>
        [OptionalField]
        private bool? _isClientAutoUpdateEnabled = true;
        public bool? IsClientAutoUpdateEnabled
        {
            get { return _isClientAutoUpdateEnabled; }
            set { _isClientAutoUpdateEnabled = value; }
        }

        /// <summary>
        /// Использовать ли multicast
        /// </summary>
        [OptionalField]
        private bool? _multicastAllowed = false;
        public bool? MulticastAllowed
        {
            get { return _multicastAllowed; }
            set { _multicastAllowed = value; }
        }

        /// <summary>
        /// MAC адрес интерфейса для multicast трафика
        /// </summary>
        [OptionalField]
        private String _multicastInterfaceMacAddress;
        public String MulticastInterfaceMacAddress
        {
            get { return _multicastInterfaceMacAddress; }
            set { _multicastInterfaceMacAddress = value; }
        }

        /// <summary>
        /// Включен ли push-агент
        /// </summary>
        [OptionalField]
        private bool? _pushAgentEnabled = false;
        public bool? PushAgentEnabled
        {
            get { return _pushAgentEnabled; }
            set { _pushAgentEnabled = value; }
        }

        /// <summary>
        /// Адрес push-сервера
        /// </summary>
        [OptionalField]
        private string _pushServerAddress = string.Empty;
        public string PushServerAddress
        {
            get { return _pushServerAddress; }
            set { _pushServerAddress = value; }
        }

        /// <summary>
        /// Логин для подключения к push-серверу
        /// </summary>
        [OptionalField]
        private string _pushServerLogin = string.Empty;
        public string PushServerLogin
        {
            get { return _pushServerLogin; }
            set { _pushServerLogin = value; }
        }

        /// <summary>
        /// Пароль для подключения к push-серверу, сохраняется в открытом виде
        /// </summary>
        [OptionalField]
        private string _pushServerPassword = string.Empty;
        public string PushServerPassword
        {
            get { return _pushServerPassword; }
            set { _pushServerPassword = value; }
        }

        /// <summary>
        /// Включён ли сторожевой таймер
        /// </summary>
        [OptionalField]
        private bool? _isWatchdogEnabled = false;
        /// <summary>
        /// Unlike the nullable properties above, this getter maps null to false, so callers always
        /// get a plain bool even when the repair path was skipped.
        /// </summary>
        public bool IsWatchdogEnabled
        {
            get { return _isWatchdogEnabled ?? false; }
            set { _isWatchdogEnabled = value; }
        }

        /// <summary>
        /// Начальный интервал сторожевого таймера в минутах
        /// </summary>
        [OptionalField]
        private byte _watchdogStartIntervalMin = 3;
        /// <summary>
        /// A byte limits the interval to 0–255 minutes. The hook turns 0 into 3 on the repair path.
        /// </summary>
        public byte WatchdogStartIntervalMin
        {
            get { return _watchdogStartIntervalMin; }
            set { _watchdogStartIntervalMin = value; }
        }

        /// <summary>
        /// Com-порт, на котором работает сторожевой таймер (хоть какое-то значение, чтобы не было null)
        /// </summary>
        [OptionalField]
        private string _watchdogSerialPortName = "COM3";
        public string WatchdogSerialPortName
        {
            get { return _watchdogSerialPortName; }
            set { _watchdogSerialPortName = value; }
        }

        /// <summary>
        /// Включена ли интеграция с ЕЧДД
        /// </summary>
        [OptionalField]
        private bool? _isEchdIntegrationEnabled = false;
        /// <summary>
        /// The same null-to-false mapping applies here and to the synchronization flag below. The
        /// hook has no repair step for either flag, so the getter supplies the default.
        /// </summary>
        public bool IsEchdIntegrationEnabled
        {
            get { return _isEchdIntegrationEnabled ?? false; }
            set { _isEchdIntegrationEnabled = value; }
        }

        /// <summary>
        /// Включена ли синхронизация с внешней системой
        /// </summary>
        [OptionalField]
        private bool? _isExternalSystemDataSynchronizationEnabled = false;
        public bool IsExternalSystemDataSynchronizationEnabled
        {
            get { return _isExternalSystemDataSynchronizationEnabled ?? false; }
            set { _isExternalSystemDataSynchronizationEnabled = value; }
        }

        /// <summary>
        /// Строка JSON, содержащая информацию для синхронизации с внешней системой
        /// </summary>
        [OptionalField]
        private string _externalSystemDataSynchronizationSettingsJsonString = string.Empty;
        public string ExternalSystemDataSynchronizationSettingsJsonString
        {
            get { return _externalSystemDataSynchronizationSettingsJsonString; }
            set { _externalSystemDataSynchronizationSettingsJsonString = value; }
        }

        /// <summary>
        /// Throws NullReferenceException if archiveDrivesService is null, since GetSystemDrive is
        /// called on it without a check.
        /// </summary>
        public static ServerSettings GetDefaultServerSettings(INetworkDriveManager archiveDrivesService)
        {
            DriveInfo driveInfo = archiveDrivesService.GetSystemDrive();
            
            // GatewaySettings = { ... } is a nested object initializer. It sets properties on the
            // GatewaySettings instance the field initializer already created, rather than
            // assigning a new one. The obsolete private ports can be set here because this code
            // runs inside the class.
            ServerSettings _defaultServerSettings = new ServerSettings()
            {
                serverPort = HttpHelper.DefaultPort,
                sslServerPort = HttpHelper.SecurePort,
                GatewaySettings =
                {
                    IsMobilePushEnabled = true,
                    IsLoadBalancingDisabled = false
                }
            };

            // Without a system drive, the result keeps the empty archive drive list from the field
            // initializer.
            if (driveInfo == null)
                return _defaultServerSettings;
            // The constructor may log and swallow a failure while sizing the drive, so this entry
            // is added even then, possibly with the default 10000 MB cap. EnableArchiveOnDrive is
            // set here because it starts as null (read as false), while EnableDatabaseOnDrive
            // already defaults to true.
            ArchiveDriveSettings _defaultActiveDrive = new ArchiveDriveSettings(driveInfo, MacroscopPaths.ArchiveFolderName)
            {
                EnableArchiveOnDrive = true
            };
            // Replaces the empty default list with a single-entry one.
            _defaultServerSettings.archiveDrivesList = new List<ArchiveDriveSettings>() { _defaultActiveDrive };
            return _defaultServerSettings;
        }

        /// <summary>
        /// Устарело. Не используйте более данное поле.
        /// </summary>
        [Obsolete("Не используйте более данное поле", false)]
        [OptionalField]
        private bool? isUseDXVA = true;
        public bool? IsUseDXVA
        {
            get { return isUseDXVA; }
            set { isUseDXVA = value; }
        }

        /// <summary>
        /// Runs after the fields are restored. The field walk and the ONVIF check run on every
        /// load. Everything after the version comparison runs only for data stored without a
        /// version or with one below the current value.
        /// </summary>
        [OnDeserialized]
        void OnDeserializedMethod(StreamingContext context)
        {
            DeserializationWalker.WalkObjectFields(this);

            // This check sits before the version comparison, so a missing ONVIF block is rebuilt
            // even for current-version data, with the same arguments as the field initializer.
            if (_onvifServerSettings == null)
            {
                _onvifServerSettings = new OnvifServerSettings(false, "onvif");
            }

            // Example, if GetSchemaVersion returns 1: a stored 0, meaning the field was absent,
            // becomes 1 and the repairs run. A stored 1 or 3 becomes 1 and the method returns at
            // once.
            int actialVersion = SchemaVersionExtensions.GetSchemaVersion(typeof(ServerSettings));
            if (_actualSchemaVersion == 0)
            {
                _actualSchemaVersion = actialVersion;
            }
            else if (_actualSchemaVersion >= actialVersion)
            {
                // Clamping means ActualSchemaVersion never reports a number above the one this
                // code knows.
                _actualSchemaVersion = actialVersion;
                return;
            }

            // Each check below fills a field that older data can leave null or zero. Sub-settings
            // get new default instances, and nullable flags get the same values as their field
            // initializers.
            if (networkDrives == null)
            {
                networkDrives = new List<NetworkDriveSettings>();
            }            
            // Zero is read as missing, so an explicit port 0 in older data is also replaced by
            // HttpHelper.DefaultPort.
            if (serverPort == 0)
            {
                serverPort = HttpHelper.DefaultPort;
            }
            if (eventsSaveSettings == null)
            {
                eventsSaveSettings = new EventsSaveSettings();
            }
            if (rtspServerSettings == null)
            {
                rtspServerSettings = new RTSPServerSettings();
            }
            if (isUseDXVA == null)
            {
                isUseDXVA = true;
            }

            // Zero days is likewise read as missing and reset to 3650.
            if (maxArchiveSizeInDays == 0)
            {
                maxArchiveSizeInDays = 3650;
            }

            if (isUseUpnp == null)
            {
                isUseUpnp = true;
            }

            if (isPortOpeningEnable == null)
            {
                isPortOpeningEnable = true;
            }

            if (gatewaySettings == null)
            {
                gatewaySettings = new GatewaySettings();
            }

            if (_isClientAutoUpdateEnabled == null)
            {
                _isClientAutoUpdateEnabled = true;
            }

            if (_multicastAllowed == null)
            {
                _multicastAllowed = false;
            }

            if (_isWatchdogEnabled == null)
            {
                _isWatchdogEnabled = false;
            }

            if (_watchdogStartIntervalMin == 0)
            {
                _watchdogStartIntervalMin = 3;
            }

            if (_watchdogSerialPortName == null)
            {
                _watchdogSerialPortName = "COM3";
            }

            // Migrates the obsolete dictionary: each key is copied into its value's DriveName, and
            // the values are appended to a new list that replaces whatever archiveDrivesList held.
            // Entries keep the dictionary's enumeration order.
            if (archiveDrives != null)
            {
                archiveDrivesList = new List<ArchiveDriveSettings>();
                foreach (KeyValuePair<string, ArchiveDriveSettings> item in archiveDrives)
                {
                    item.Value.DriveName = item.Key;
                    archiveDrivesList.Add(item.Value);
                };
                // After this, the list is the only copy of the drives, and the migration cannot
                // run again for this object.
                archiveDrives = null;
            }
            // Reached only on the repair path. Together with the two branches above, this ensures
            // the field equals the current version whenever the hook finishes.
            _actualSchemaVersion = actialVersion;
        }
    }
}
