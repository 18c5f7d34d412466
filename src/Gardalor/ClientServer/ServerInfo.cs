/*
 * Carries a server's state snapshot as one serializable object: identity, ports, configuration
 * revision, subsystem and archive status, hardware, license data and feature-support flags. Most
 * members are fields wrapped by plain get/set properties. Fields marked OptionalField may be
 * absent from older serialized data, and the OnDeserialized callback repairs two of them
 * afterwards: a zero SSL port becomes HttpHelper.SecurePort, and a missing LicenseInformation is
 * rebuilt from the legacy license id. The constructor switches on five feature-support flags and
 * sets an empty LicenseInformation, so a freshly built instance advertises those capabilities.
 */
using System;
using System.Collections.Generic;
using Gardalor.Config;
using Gardalor.NewArchive;

namespace Gardalor.ClientServer
{
  /// <summary>
  /// Under the standard Serializable contract the fields, not the properties, are what gets
  /// written, so renaming or retyping a field changes the stored shape.
  /// </summary>
  [Serializable]
  [GardalorSerializable]
  public class ServerInfo
  {
    /// <summary>
    /// The configuration identity starts as Guid.Empty and an empty string rather than null;
    /// ConfigTimeStamp has no initializer and starts at its type default.
    /// </summary>
    private Guid configId = Guid.Empty;
    private Guid configRevId = Guid.Empty;
    private string configName = "";
 
    private Guid serverId;

    /// <summary>
    /// Under the standard formatter, data lacking an OptionalField still deserializes and the field
    /// keeps its type default, because field initializers and constructors do not run there.
    /// </summary>
    [System.Runtime.Serialization.OptionalField]
    private string serverName;
    
    private int serverPort;
    /// <summary>
    /// Zero counts as unset: OnDeserializedMethod replaces it with HttpHelper.SecurePort, but a 0
    /// assigned through the setter on a live object stays 0.
    /// </summary>
    [System.Runtime.Serialization.OptionalField]
    private int sslServerPort;
    /// <summary>
    /// Nullable, so a value that was never reported stays distinct from an explicit false.
    /// </summary>
    [System.Runtime.Serialization.OptionalField]
    private bool? is64BitProcess;
    [System.Runtime.Serialization.OptionalField]
    private bool? is64BitOperatingSystem;
    private bool isEnableManualReplication;
    private bool isReplicationServer;
    
    private DateTime configTimeStamp;
    private ServerStates serverState;
    private string serverArchiveProblemsDescription;
    [System.Runtime.Serialization.OptionalField]
    private string serverStateDescription;
    [System.Runtime.Serialization.OptionalField]
    private IncorrectConfigProblem incorrectConfigProblem;

    /// <summary>
    /// A new instance starts with its own SubSystemStates, so the property is not null unless a
    /// caller assigns null.
    /// </summary>
    private SubSystemStates subSystemStates = new SubSystemStates();

    private ServerProblems serverProblem;
    private DateTime serverInitTime;

    /// <summary>
    /// DateTime.MinValue equals default(DateTime), so readers can compare against MinValue to see
    /// whether a record time was ever set.
    /// </summary>
    private DateTime serverLatestRecordTime = DateTime.MinValue;
    /// <summary>
    /// Megabytes per the name, while the three write-rate fields below are per-second counts of
    /// bytes, video frames and sound frames.
    /// </summary>
    private long totalArchiveSizeInMb;
    private long archiveWriteBytesPerSecond;
    private long archiveWriteVideoFramesPerSecond;
    private long archiveWriteSoundFramesPerSecond;

    [Obsolete]
    private string archiveCurrentWriteDiskFile;
    [Obsolete]
    private double archiveCurrentWriteDiskPercentage;
    
    [System.Runtime.Serialization.OptionalField]
    private bool isSpecialVersion;

    [System.Runtime.Serialization.OptionalField]
    private string serverVersion;
    
    [System.Runtime.Serialization.OptionalField]
    private BrirarelEditions macroscopEdition;
    
    /// <summary>
    /// Exposed as IsReservedModeActivated, so the field name and the property name differ.
    /// </summary>
    private bool isReservedActivated;
    private bool isDatabaseUnavailable;

    /// <summary>
    /// LicenseParameters and UsedLicenses share the LicParams type; only UsedLicenses is
    /// OptionalField, so only it may be missing from older data.
    /// </summary>
    private LicParams licenseParameters;
    [System.Runtime.Serialization.OptionalField]
    private LicParams usedLicenses;

    [System.Runtime.Serialization.OptionalField]
    private long totalRamBytes;

    /// <summary>
    /// May be null; DriveHealthChecker.GetDrivesHealth then returns null for the whole server, and
    /// an empty list yields true.
    /// </summary>
    [System.Runtime.Serialization.OptionalField]
    private List<DriveHardwareSmartInfo> hardDrivesSMART;

    [System.Runtime.Serialization.OptionalField]
    private PerformanceServerInfo performServerInfo;

    [System.Runtime.Serialization.OptionalField]
    private List<ArchiveDriveSettings> cachedLogicDrives;

    /// <summary>
    /// Public nullable fields with no property wrapper; null leaves the error state undetermined,
    /// distinct from false.
    /// </summary>
    [System.Runtime.Serialization.OptionalField]
    public bool? IsErrorInFramesSaving;
    [System.Runtime.Serialization.OptionalField]
    public bool? IsErrorInDbSaving;
    [System.Runtime.Serialization.OptionalField]
    public bool? IsErrorInAllDrivesCorrupted;

    /// <summary>
    /// Neither the core count nor the unsigned clock rate is range-checked by its setter.
    /// </summary>
    [System.Runtime.Serialization.OptionalField] 
    private int coreNumber;

    [System.Runtime.Serialization.OptionalField]
    private uint clockRate;

    #region Поля влияющие на обратную совместимость

    [System.Runtime.Serialization.OptionalField]
    [Obsolete]
    private int bandWidth;

    #endregion

    [System.Runtime.Serialization.OptionalField]
    private string _clientUpdateVersion;

    /// <summary>
    /// Starts as true on constructed instances; being nullable, a missing value stays null instead
    /// of collapsing to false.
    /// </summary>
    [System.Runtime.Serialization.OptionalField] 
    private bool? _isClientAutoUpdateEnabled = true;

    [System.Runtime.Serialization.OptionalField]
    private string _ipDevicePackVersion;

    [System.Runtime.Serialization.OptionalField]
    private ArchiveTypes _archiveWritingDriveTypes;

    /// <summary>
    /// Set to true by the constructor; unlike the two flags below, this one also has a public
    /// setter.
    /// </summary>
    [System.Runtime.Serialization.OptionalField]
    private bool _isOnlineLicenseActivationSupported;

    /// <summary>
    /// No setter exists, so within this class only the constructor assigns it.
    /// </summary>
    [System.Runtime.Serialization.OptionalField]
    private bool _isStreamStatisticSupported;

    [System.Runtime.Serialization.OptionalField]
    private bool _isSystemRemoteClientsInfoSupported;

    /// <summary>
    /// // Сообщать сколько хранит архив, в секундах
    /// </summary>
    [System.Runtime.Serialization.OptionalField]
    private readonly bool _isArchiveIntervalsSupported;
    
    [System.Runtime.Serialization.OptionalField]
    private bool _unavailableConfigSynchronization;

    /// <summary>
    /// Legacy key kept beside _licenseInformation; OnDeserializedMethod builds a missing
    /// LicenseInformation from it, but the LicenseId setter never updates LicenseInformation.
    /// </summary>
    [System.Runtime.Serialization.OptionalField]
    private string _licenseId;
    [System.Runtime.Serialization.OptionalField]
    private LicenseInformation _licenseInformation;
    
    /// <summary>
    /// Not touched by the constructor, so unlike the capability flags it starts false.
    /// </summary>
    [System.Runtime.Serialization.OptionalField]
    private bool _isCloudVersion;

    [System.Runtime.Serialization.OptionalField]
    private readonly bool _isArchiveServerInfoRequestSupported;

    public ServerInfo()
    {
      _isOnlineLicenseActivationSupported = true;
      _isStreamStatisticSupported = true;
      _isSystemRemoteClientsInfoSupported = true;
      _isArchiveIntervalsSupported = true;
      _isArchiveServerInfoRequestSupported = true;
      // Starts as LicenseInformation.Empty rather than null, so new objects have a value; the
      // setter can still store null.
      _licenseInformation = LicenseInformation.Empty;
    }
    
    /// <summary>
    /// Runs after the whole object has been read, so both repairs see the final values from the
    /// stream.
    /// </summary>
    [System.Runtime.Serialization.OnDeserialized]
    void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
    {
      // Data carrying 0 or no SSL port reads back as HttpHelper.SecurePort, while any non-zero
      // port is kept as sent.
      if (sslServerPort == 0)
        sslServerPort = HttpHelper.SecurePort; 

      // A null here means the stream had no license information; it is rebuilt from _licenseId,
      // passed as is even when null.
      if (_licenseInformation == null)
      {
        _licenseInformation = new LicenseInformation(_licenseId);
      }
    }

    public Guid ServerId
    {
      get { return serverId; }
      set { serverId = value; }
    }

    public string ServerName
    {
      get { return serverName; }
      set { serverName = value; }
    }

    public int ServerPort
    {
      get { return serverPort; }
      set { serverPort = value; }
    }

    public int SslServerPort
    {
      get { return sslServerPort; }
      set { sslServerPort = value; }
    }

    public bool? Is64BitProcess
    {
      get { return is64BitProcess; }
      set { is64BitProcess = value; }
    }

    public bool? Is64BitOperatingSystem
    {
      get { return is64BitOperatingSystem; }
      set { is64BitOperatingSystem = value; }
    }

    public bool IsEnableManualReplication
    {
      get { return isEnableManualReplication; }
      set
      {
        isEnableManualReplication = value;
      }
    }

    public bool IsReplicationServer
    {
      get { return isReplicationServer; }
      set
      {
        isReplicationServer = value;
      }
    }

    public Guid ConfigId
    {
      get { return configId; }
      set
      {
        configId = value;
      }
    }

    public Guid ConfigRevId
    {
      get { return configRevId; }
      set
      {
        configRevId = value;
      }
    }

    public string ConfigName
    {
      get { return configName; }
      set
      {
        configName = value;
      }
    }

    public DateTime ConfigTimeStamp
    {
      get { return configTimeStamp; }
      set
      {
        configTimeStamp = value;
      }
    }

    public ServerStates ServerState
    {
      get { return serverState; }
      set
      {
        serverState = value;
      }
    }

    /// <summary>
    /// Проблема с архивом
    /// </summary>
    public string ServerArchiveProblemsDescription
    {
      get { return serverArchiveProblemsDescription; }
      set
      {
        serverArchiveProblemsDescription = value;
      }
    }

    /// <summary>
    /// Описание сообщения о проблеме
    /// </summary>
    /// <remarks>
    /// Например, в случае некорректной конфигурации. Описание содержит информацию для передачи пользователю
    /// </remarks>
    public string ServerStateDescription
    {
      get { return serverStateDescription; }
      set
      {
        serverStateDescription = value;
      }
    }

    /// <summary>
    /// Тип проблемы с конфигурацией
    /// </summary>
    /// <remarks>
    /// Например, камера с указанным ключем не найдена. 
    /// </remarks>
    public IncorrectConfigProblem IncorrectConfigProblem
    {
      get { return incorrectConfigProblem; }
      set
      {
        incorrectConfigProblem = value;
      }
    }

    /// <summary>
    /// Состояние всех подсистем сервера.
    /// </summary>
    public SubSystemStates SubSystemStates
    {
      get { return subSystemStates; }
      set { subSystemStates = value; }
    }

    /// <summary>
    /// Состояние сервера как результат обработки состояния всех подсистем.
    /// </summary>
    public ServerProblems ServerProblem
    {
      get { return serverProblem; }
      set
      {
        serverProblem = value;
      }
    }

    public DateTime ServerInitTime
    {
      get { return serverInitTime; }
      set
      {
        serverInitTime = value;
      }
    }

    /// <summary>
    /// Время последней найденной записи в архиве сервера
    /// </summary>
    public DateTime ServerLatestRecordTime
    {
      get { return serverLatestRecordTime; }
      set { serverLatestRecordTime = value; }
    }
    
    /// <summary>Объем данных, записанных на диск.</summary>
    public long TotalArchiveSizeInMb
    {
      get { return totalArchiveSizeInMb; }
      set
      {
        totalArchiveSizeInMb = value;
      }
    }

    public long ArchiveWriteBytesPerSecond
    {
      get { return archiveWriteBytesPerSecond; }
      set
      {
        archiveWriteBytesPerSecond = value;
      }
    }

    public long ArchiveWriteVideoFramesPerSecond
    {
      get { return archiveWriteVideoFramesPerSecond; }
      set
      {
        archiveWriteVideoFramesPerSecond = value;
      }
    }

    public long ArchiveWriteSoundFramesPerSecond
    {
      get { return archiveWriteSoundFramesPerSecond; }
      set
      {
        archiveWriteSoundFramesPerSecond = value;
      }
    }

    public bool IsSpecialVersion
    {
      get { return isSpecialVersion; }
      set
      {
        isSpecialVersion = value;
      }
    }

    public string ServerVersion
    {
      get { return serverVersion; }
      set { serverVersion = value; }
    }

    public BrirarelEditions MacroscopEdition
    {
      get { return macroscopEdition; }
      set
      {
        macroscopEdition = value;
      }
    }

    /// <summary>
    /// Backed by isReservedActivated; the name mismatch matters when searching for uses of the
    /// field.
    /// </summary>
    public bool IsReservedModeActivated
    {
      get { return isReservedActivated; }
      set
      {
        isReservedActivated = value;
      }
    }

    public bool IsDatabaseUnavailable
    {
      get { return isDatabaseUnavailable; }
      set
      {
        isDatabaseUnavailable = value;
      }
    }

    public LicParams LicenseParameters
    {
      get { return licenseParameters; }
      set
      {
        licenseParameters = value;
      }
    }

    public LicParams UsedLicenses
    {
      get { return usedLicenses; }
      set
      {
        usedLicenses = value;
      }
    }

    public long TotalRamBytes
    {
      get { return totalRamBytes; }
      set
      {
        totalRamBytes = value;
      }
    }
    
    public List<DriveHardwareSmartInfo> HardDrivesSMART
    {
      get { return hardDrivesSMART; }
      set
      {
        hardDrivesSMART = value;
      }
    }

    public PerformanceServerInfo PerformServerInfo
    {
      get { return performServerInfo; }
      set
      {
        performServerInfo = value;
      }
    }

    public List<ArchiveDriveSettings> CachedLogicDrives
    {
      get { return cachedLogicDrives; }
      set
      {
        cachedLogicDrives = value;
      }
    }
    
    /// <summary>
    /// Количество ядер процессора центрального узла
    /// </summary>
    public int CoreNumber
    {
      get { return coreNumber; }
      set {
        coreNumber = value;
      }
    }

    /// <summary>
    /// Частота центрального процессора
    /// </summary>
    public uint ClockRate
    {
      get { return clockRate; }
      set {
        clockRate = value;
      }
    }
    

    public string ClientUpdateVersion
    {
      get { return _clientUpdateVersion; }
      set
      {
        _clientUpdateVersion = value;
      }
    }

    /// <summary>
    /// Three states: null, true or false; new instances report true from the field initializer.
    /// </summary>
    public bool? IsClientAutoUpdateEnabled
    {
      get { return _isClientAutoUpdateEnabled; }
      set { _isClientAutoUpdateEnabled = value; }
    }

    public string IpDevicePackVersion
    {
      get { return _ipDevicePackVersion; }
      set { _ipDevicePackVersion = value; }
    }

    public ArchiveTypes ArchiveWritingDriveTypes
    {
      get { return _archiveWritingDriveTypes; }
      set { _archiveWritingDriveTypes = value; }
    }

    public bool IsOnlineLicenseActivationSupported
    {
      get { return _isOnlineLicenseActivationSupported; }
      set { _isOnlineLicenseActivationSupported = value; }
    }

    /// <summary>
    /// Get-only, and true on new instances because only the constructor assigns the field.
    /// </summary>
    public bool IsStreamStatisticSupported
    {
      get { return _isStreamStatisticSupported; }
    }

    public bool IsSystemRemoteClientsInfoSupported
    {
      get { return _isSystemRemoteClientsInfoSupported; }
    }

    public bool IsArchiveIntervalsSupported
    {
      get { return _isArchiveIntervalsSupported; }
    }

    public bool UnavailableConfigSynchronization
    {
      get { return _unavailableConfigSynchronization; }
      set { _unavailableConfigSynchronization = value; }
    }

    /// <summary>
    /// Reads and writes only _licenseId, so on a live object it can disagree with
    /// LicenseInformation.
    /// </summary>
    [Obsolete("При написании нового кода используйте LicenseInformation")]
    public string LicenseId
    {
      get
      {
        return _licenseId;
      }
      set
      {
        _licenseId = value;
      }
    }

    /// <summary>
    /// Holds LicenseInformation.Empty on new objects, or a value rebuilt from LicenseId after
    /// deserialization when the stream had none.
    /// </summary>
    public LicenseInformation LicenseInformation
    {
      get { return _licenseInformation; }
      set { _licenseInformation = value; }
    }

    public bool IsCloudVersion
    {
      get { return _isCloudVersion; }
      set { _isCloudVersion = value; }
    }
    
    /// <summary>
    /// Get-only; on new instances it is always true because the readonly field is set only in the
    /// constructor.
    /// </summary>
    public bool IsArchiveServerInfoRequestSupported
    {
      get { return _isArchiveServerInfoRequestSupported; }
    }
  }
}
