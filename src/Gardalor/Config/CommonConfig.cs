/*
 * Holds the whole system configuration: servers, channels with their per-channel bindings, users
 * and groups, maps and map switchers, plans and assorted service settings. It keeps the
 * cross-references among these consistent as items are added, moved or removed. Group rights live
 * in two side tables, a deny-list of servers per group and an allow-list of maps per group, while
 * channel rights live in each channel's ChannelBindings. After deserialization,
 * OnDeserializedMethod fills every collection absent from the stored data and then runs the schema
 * upgrade steps in order, one version at a time. The authentication helpers resolve a login
 * against the users list by user type, and the superuser is checked separately.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using Gardalor;
using Gardalor.ActiveDirectory;
using Gardalor.Archiving;
using Gardalor.CloudIntegration;
using Gardalor.Config.Services;
using Gardalor.DemoMode;
using Gardalor.Gis.Primitives.Serializable;
using Gardalor.MessengerBotIntegrationDTO;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Scenario;
using Gardalor.Serialization;

namespace Gardalor.Config
{
	/// <summary>
	/// The object is responsible for storing general settings.
	/// </summary>
	/// <remarks>
	/// <para>
	/// <see cref="OnDeserializedMethod"/> is called after the deserialization of this object
	/// and converts the old configuration to the current schema version.
	/// </para>
	/// </remarks>
	[Serializable, SchemaAttribute(7), GardalorSerializable]
	public class CommonConfig : ILogFormatter, IOrdinalProvider
	{
		/// <summary>
		/// Schema version the loaded data has reached. After OnDeserializedMethod this is the
		/// version produced by the last successful upgrade step, or the current schema version when
		/// the stored value was already at or above it.
		/// </summary>
		public int ActualSchemaVersion
		{
			get
			{
				return _actualSchemaVersion;
			}
		}

		#region Version change methodss

		/// <summary>
		/// Stamps the legacy DataVersion with 7 before every serialization, so data read back
		/// without _actualSchemaVersion falls back to 7 in OnDeserializedMethod.
		/// </summary>
		[OnSerializing]
		protected void OnSerializingMethod(StreamingContext context)
		{
			DataVersion = 7;
		}

		/// <summary>
		/// Checks the version of the configuration, and, possibly, updates it.
		/// </summary>
		[OnDeserialized]
		private void OnDeserializedMethod(StreamingContext context)
		{
			// Called before the defaults below are filled. Deserialization does not run the
			// constructor or field initializers, so a field absent from the stored data arrives as
			// null, zero, Guid.Empty or false, and each check below gives it a usable value.
			DeserializationWalker.WalkObjectFields(this);

			if (_cuttedUserInfo == null)
			{
				_cuttedUserInfo = new Dictionary<Guid, string>();
			}
			if (_shortUserInfos == null)
			{
				_shortUserInfos = new Dictionary<Guid, ShortUserInfo>();
			}
			// A fresh revision id is generated only when none was stored.
			if (revId == Guid.Empty)
			{
				revId = Guid.NewGuid();
			}
			// A newly created MonitoringInfo starts with every registered server monitored.
			// Servers is read here, so the servers dictionary must already hold the stored
			// entries.
			if (_monitoringInfo == null)
			{
				_monitoringInfo = new MonitoringInfo();
				foreach (SecServer srv in Servers)
				{
					_monitoringInfo.ServerForMonitoring.Add(srv.Id);
				}
			}
			if (pluginSettings == null)
			{
				pluginSettings = new Dictionary<Guid, byte[]>();
			}
			if (mapsSwitchers == null)
			{
				mapsSwitchers = new List<SecMapsSwitcher>();
			}
			// Maps stored without an Id each get a new Guid, so every map has a non-empty Id from
			// here on.
			if (secMaps != null)
			{
				foreach (SecMap map in secMaps)
				{
					if (map.Id == Guid.Empty)
					{
						map.Id = Guid.NewGuid();
					}
				}
			}
			else
			{
				secMaps = new List<SecMap>();
			}
			if (Plans == null)
			{
				Plans = new List<Plan>();
			}
			if (_criticalRevId == Guid.Empty)
			{
				_criticalRevId = Guid.NewGuid();
			}


			// _userGroupSecMaps must exist before the next block runs, because AllowSecMap writes
			// into it.
			if (_userGroupSecMaps == null)
			{
				_userGroupSecMaps = new Dictionary<Guid, List<SecMap>>();
			}
			// When the forbidden-servers table is missing, it starts empty, which means no group
			// is denied any server. Each group without IsSecMapsBindingGroupEnabled is then
			// granted every map. secMaps was made non-null above, so this inner loop always has a
			// list to read.
			if (_usersGroupToForbiddenServersMap == null)
			{
				_usersGroupToForbiddenServersMap = new Dictionary<Guid, List<Guid>>();
				foreach (UserGroup userGroup in userGroups)
				{
					if (!userGroup.IsSecMapsBindingGroupEnabled)
					{
						foreach (SecMap map in secMaps)
						{
							AllowSecMap(userGroup.Id, map);
						}
					}
				}
			}
			if (_archiveMarkCategories == null)
			{
				// Missing categories are seeded from
				// DefaultArchiveMarkCategories.CreateDefaultCategories.
				_archiveMarkCategories = new SerializableList<ArchiveMarkCategory>(DefaultArchiveMarkCategories.CreateDefaultCategories());
			}
			if (_gisConfig == null)
			{
				GisConfig = new GisConfig();
			}
			if (_botServiceSettings == null)
			{
				_botServiceSettings = new BotServiceSettings();
			}
			if (_cloudSettings == null)
			{
				_cloudSettings = new CloudSettings();
			}
			if (_serversReservingSettings == null)
			{
				_serversReservingSettings = new ServersReservingSettings();
			}
			if (_systemActionsSettings == null)
			{
				_systemActionsSettings = new SystemActionsSettings();
			}
			if (_archiveServiceSettings == null)
			{
				_archiveServiceSettings = new ArchiveServiceSettings();
			}

			// _recreatedFlag is false only when the stored data lacks it or stored it as false. In
			// that case the stored superuser login and password are replaced by MD5Helper hashes
			// of each value joined with the Id in "N" format, and the flag is set so this happens
			// only once. New instances start with the flag true, so their generated credentials
			// are never hashed again.
			if (!_recreatedFlag)
			{
				_recreatedFlag = true;
				SuperUser = MD5Helper.MD5Hash(SuperUser + Id.ToString("N"));
				SuperPass = MD5Helper.MD5Hash(SuperPass + Id.ToString("N"));
			}
			// A failure in RepairOrionSettings is logged and swallowed so that loading continues.
			try
			{
				OrionSettingsRepairer.RepairOrionSettings(this);
			}
			catch (Exception ex)
			{
				LogHost.LogException(ex, "Error while restoring the Orion plug-in settings.");
			}

			// Copies each binding's legacy Maps dictionary into MapsList as SecMapPair entries.
			// Maps is then set to null, so the copy runs only once per binding.
			if (ChannelsBindings != null && ChannelsBindings.Count > 0)
			{
				foreach (var chBinding in ChannelsBindings)
				{
					if (chBinding.Value.Maps != null)
					{
						chBinding.Value.MapsList.Clear();
						foreach (var mapPair in chBinding.Value.Maps)
						{
							chBinding.Value.MapsList.Add(new SecMapPair(mapPair.Key, mapPair.Value));
						}
						chBinding.Value.Maps = null;
					}
				}
			}

			// Runs on every load, before the version checks, so the early return below does not
			// skip it.
			ScheduledTasksWithReportActionsConverter.ConvertToAnalyticScheduledTasks(this);

			// Zero means _actualSchemaVersion was absent from the data, so the legacy DataVersion
			// decides where upgrading starts. A nonzero value at or above the current schema
			// version is clamped to it, and the method returns before any upgrade step runs.
			if (_actualSchemaVersion == 0)
			{
				_actualSchemaVersion = DataVersion;
			}
			else
			{
				int currentSchemaVersion = SchemaVersionExtensions.GetSchemaVersion(typeof(CommonConfig));
				if (_actualSchemaVersion >= currentSchemaVersion)
				{
					_actualSchemaVersion = currentSchemaVersion;
					//it's kind of hack to allow developer debugging with semi-converted schemas
					return;
				}
			}

			// The steps are separate if blocks checked in order, so one load can climb several
			// versions: data at 2 passes 2→3, then 3→4, and so on up to 7. Each step sets
			// _actualSchemaVersion only after its action succeeds. The first test uses <= 1, so
			// data at version 0 and data at version 1 both start here.
			if (_actualSchemaVersion <= 1)
			{
				_actualSchemaVersion = TryUpgrade(_actualSchemaVersion, 2, () =>
				{
					// A channel whose DevType appears in SecChannel.ObsoleteV1DevTypeNames gets
					// its DevTypeId parsed as a Guid from the mapped string. Empty names and names
					// missing from that table leave the channel unchanged.
					foreach (SecChannel ch in channelsConfig.SecChannels)
					{
						if (!string.IsNullOrEmpty(ch.DevType))
						{
							// special situation: SecChannel saves the codec's ID
							// which is used by DeviceDescriptionProvider to create a controller.
							if (SecChannel.ObsoleteV1DevTypeNames.ContainsKey(ch.DevType))
								ch.DevTypeId = new Guid(SecChannel.ObsoleteV1DevTypeNames[ch.DevType]);
						}
					}
				});
			}
			if (_actualSchemaVersion == 2)
			{
				_actualSchemaVersion = TryUpgrade(_actualSchemaVersion, _actualSchemaVersion + 1, () =>
				{
					foreach (SecChannel ch in channelsConfig.SecChannels)
					{
						int val = (int)ch.VideoResolution;
						// Values 0 through 20 are mirrored as 21 - val, so 1 becomes 20, 20
						// becomes 1 and 0 becomes 21. Values above 20 are left as they are.
						const int LastLegacyResolution = 20;
						if (val <= LastLegacyResolution)
						{
							// mirror resolutions
							ch.VideoResolution = (VideoResolutions) (21 - val);
						}
					}
				});
			}
			if (_actualSchemaVersion == 3)
			{
				_actualSchemaVersion = TryUpgrade(_actualSchemaVersion, _actualSchemaVersion + 1, () =>
				{
					// Sets the edition to ST. Every channel has legacy interactive search turned
					// on, and every server's LicParams is replaced by a new instance.
					systemEdition = SystemEditions.ST;
					foreach (SecChannel ch in channelsConfig.SecChannels)
					{
						ch.IsLegacyInteractiveSearchEnabled = true;
					}
					foreach (SecServer svr in Servers)
					{
						svr.LicParams = new LicParams();
					}
				});
			}
			if (_actualSchemaVersion == 4)
			{
				_actualSchemaVersion = TryUpgrade(_actualSchemaVersion, _actualSchemaVersion + 1, () =>
				{
					// The channel-level stream settings are copied into a new main-stream
					// SubStreamParameters. Archive and analysis both point at the main stream, and
					// the alternative stream gets a fresh object. The resolution is converted by
					// passing its enum name through ResolutionFormatter.ParseVideoResolution.
					foreach (SecChannel ch in channelsConfig.SecChannels)
					{
						ch.ArchiveStreamType = StreamTypes.Main;
						ch.AnalyseStreamType = StreamTypes.Main;

						ch.MainStreamSettings = new SubStreamParameters(StreamTypes.Main);
						ch.MainStreamSettings.StreamFormat = ch.StreamFormat;
						ch.MainStreamSettings.VideoResolution = ResolutionFormatter.ParseVideoResolution(ch.VideoResolution.ToString());
						ch.MainStreamSettings.AdditionalParams = ch.AdditionalParams;
						ch.MainStreamSettings.CompressionLevel = ch.CompressionLevel;
						ch.MainStreamSettings.IsUsingCamCompressionSetting = ch.IsUsingCamCompressionSetting;
						ch.MainStreamSettings.IsUsingCamFrameRateSetting = ch.IsUsingCamFrameRateSetting;
						ch.MainStreamSettings.IsUsingCamResolutionSetting = ch.IsUsingCamResolutionSetting;
						ch.MainStreamSettings.LiveFrameRate = ch.LiveFrameRate;

						ch.AlternativeStreamSettings = new SubStreamParameters(StreamTypes.Alternative);
					}
				});
			}
			if (_actualSchemaVersion == 5)
			{
				_actualSchemaVersion = TryUpgrade(_actualSchemaVersion, _actualSchemaVersion + 1, () =>
				{
					// Stamps every scenario action under each of the channel's event handlers with
					// that channel's Id.
					foreach (SecChannel ch in channelsConfig.SecChannels)
					{
						foreach (var pair in ch.EventHandlers)
						{
							foreach (ScenarioAction action in pair.Value)
							{
								action.OwnerChannelId = ch.Id;
							}
						}
					}
				});
			}
			if (_actualSchemaVersion == 6)
			{
				_actualSchemaVersion = TryUpgrade(_actualSchemaVersion, _actualSchemaVersion + 1, () =>
				{
					foreach (SecChannel ch in channelsConfig.SecChannels)
					{
						foreach (var pair in ch.EventHandlers)
						{
							// Only handlers keyed by the Guid of
							// DeviceInputSignalLevelChangedEvent are touched. In them, each
							// condition whose FieldOrderNum is 4 has its value raised by one, so 2
							// becomes 3. Value is unboxed as int, so a value of any other type
							// throws, and TryUpgrade reports the 6→7 step as failed.
							if (pair.Key == typeof(DeviceInputSignalLevelChangedEvent).GUID)
							{
								foreach (ScenarioAction action in pair.Value)
								{
									if (action.Conditions != null)
									{
										foreach (ScenarioCondition condition in action.Conditions.Where(x => x.FieldOrderNum == 4))
										{
											condition.Value = (int) condition.Value + 1;
										}
									}
								}
							}
						}
					}

					//Configuration of ip cameras. DeviceStorageType setting & IsUseDeviceArchive setting update for SecChannel properties
					foreach (SecChannel ch in channelsConfig.SecChannels)
					{
						CheckAndUpgradeIpDeviceConfig(ch);
					}
				});
			}
		}
		/// <summary>
		/// Derives device-archive settings from the SD card flag. If SDCardEnabled is set,
		/// IsUseDeviceArchive is forced on with SdCard storage. Otherwise an already enabled device
		/// archive gets RtspIp storage. With neither flag set the channel is left unchanged.
		/// </summary>
		public static void CheckAndUpgradeIpDeviceConfig(SecChannel chDef)
		{
			if (chDef.SDCardEnabled)
			{
				chDef.IsUseDeviceArchive = true;
				chDef.DeviceStorageType = DeviceStorageType.SdCard;
			}
			else if (chDef.IsUseDeviceArchive)
			{
				chDef.DeviceStorageType = DeviceStorageType.RtspIp;
			}
		}
		/// <summary>
		/// шаг процедуры преобразования между версиями
		/// создана для детального логирования процесса
		/// </summary>
		private static int TryUpgrade(int fromVersion, int toVersion, Action action)
		{
			// Returns toVersion only when the action completes. Any exception is rethrown as a
			// CommonConfigException that names both versions and wraps the original. That aborts
			// OnDeserializedMethod and leaves the later steps unrun.
			try
			{
				action();
			}
			catch (Exception ex)
			{
				throw new CommonConfigException(string.Format("An error occurred when converting the configuration from the version format {0} " +
																"To format version {1}", fromVersion, toVersion), ex);
			}
			return toVersion;
		}
		#endregion //Version change methodss

		#region Fields and constructor. Initializing starting values

		/// <summary>
		/// Data serialization format version
		/// </summary>
		[Obsolete("Replaced on _actualschemaversion")]
		private int DataVersion;

		/// <summary>
		/// Actual schema version of the configuration
		/// </summary>
		[OptionalField]
		private int _actualSchemaVersion = SchemaVersionExtensions.GetSchemaVersion(typeof(CommonConfig));

		/// <summary>
		/// Configuration identifier
		/// </summary>
		private Guid id;
		[OptionalField]
		private MonitoringInfo _monitoringInfo;
		/// <summary>
		/// Critical Review identifier
		/// </summary>
		[OptionalField, Obsolete("outdated and not used from version 2.4 and above")]
		private Guid _criticalRevId;
		/// <summary>
		/// Предыдущий revision id конфигурации.
		/// </summary>
		[OptionalField]
		private Guid _prevRevId;
		/// <summary>
		/// Configuration name
		/// </summary>
		private string name;
		/// <summary>
		/// Configuration Revision Number
		/// </summary>
		private int revNum;
		/// <summary>
		/// Configuration revision id
		/// </summary>
		private Guid revId = Guid.NewGuid();
		/// <summary>
		/// Starts as true, so configurations built by the constructor are never hashed again in
		/// OnDeserializedMethod. Data that lacks this field reads it as false.
		/// </summary>
		[OptionalField]
		private bool _recreatedFlag = true;

		/// <summary>
		/// Last change time
		/// </summary>
		private DateTime timeStamp;
		/// <summary>
		/// System edition
		/// </summary>
		private SystemEditions systemEdition;
		/// <summary>
		/// The main settings of the cloud service integration
		/// </summary>
		[OptionalField]
		private CloudSettings _cloudSettings = new CloudSettings();
		[OptionalField]
		private ProductEditions _productEdition;

		[OptionalField]
		private bool _onlySecureConnectionsAllowedForInternalClients;

		/// <summary>
		/// Login of the super user
		/// </summary>
		public string SuperUser;
		/// <summary>
		/// Password of the super user
		/// </summary>
		public string SuperPass;

		#endregion //Fields and constructor. Initializing starting values

		public string LocalTimeInCurrentCulture
		{
			get
			{
				// Converts the stored time to local time before formatting it. The constructor
				// stores DateTime.UtcNow, so the stored value is expected to be in UTC.
				return timeStamp.ToLocalTime().ToString(DateTimeFormats.FullDateTimeFormat);
			}
		}

		[OptionalField]
		private Config.Services.ArchiveServiceSettings _archiveServiceSettings = new Config.Services.ArchiveServiceSettings();
		/// <summary>
		/// Replaced as a whole by SetChannelsConfig, which also brings ChannelsBindings back in
		/// line with the channels.
		/// </summary>
		private ChannelsConfig channelsConfig = new ChannelsConfig();
		/// <summary>
		/// Keyed by channel Id. NotifyChannelsConfigChanged keeps its keys equal to the channel
		/// Ids. Many methods below index it directly, and they throw KeyNotFoundException for a
		/// channel that has no binding.
		/// </summary>
		public Dictionary<Guid, ChannelBindings> ChannelsBindings = new Dictionary<Guid, ChannelBindings>();
		[OptionalField]
		public List<Plan> Plans = new List<Plan>();
		/// <summary>
		/// Has no initializer, so a new instance holds a null GisConfig until deserialization fills
		/// it or a caller sets it.
		/// </summary>
		private Gis.Primitives.Serializable.GisConfig _gisConfig;

		/// <summary>
		/// The enumeration order of this dictionary is what Servers, GetMainServer and
		/// ServerNextFrom treat as the server order. ServerMoveUp and ServerMoveDown replace it
		/// with a dictionary rebuilt in the new order.
		/// </summary>
		private Dictionary<Guid, SecServer> servers = new Dictionary<Guid, SecServer>();
		[OptionalField]
		private Dictionary<Guid, ShortUserInfo> _shortUserInfos = new Dictionary<Guid, ShortUserInfo>();
		
		/// <summary>
		/// FillShortUserInfo rebuilds this from _shortUserInfos as a map from user Id to name.
		/// </summary>
		[Obsolete("Use _shortuserinfos.")]
		[OptionalField]
		private Dictionary<Guid, string> _cuttedUserInfo = new Dictionary<Guid, string>();
		private List<User> users = new List<User>();
		private List<UserGroup> userGroups = new List<UserGroup>();

		private List<SecMap> secMaps = new List<SecMap>();
		private List<SecMapsSwitcher> mapsSwitchers = new List<SecMapsSwitcher>();
		/// <summary>
		/// Deny-list of servers per group. A group with no entry, or whose entry lacks a server,
		/// may use that server.
		/// </summary>
		[OptionalField]
		private Dictionary<Guid, List<Guid>> _usersGroupToForbiddenServersMap = new Dictionary<Guid, List<Guid>>();
		/// <summary>
		/// Allow-list of maps per group. A group with no entry has no maps.
		/// </summary>
		[OptionalField]
		private Dictionary<Guid, List<SecMap>> _userGroupSecMaps = new Dictionary<Guid, List<SecMap>>();
		[OptionalField]
		private SystemActionsSettings _systemActionsSettings = new SystemActionsSettings();
		[OptionalField]
		private ServersReservingSettings _serversReservingSettings = new ServersReservingSettings();

		/// <summary>
		/// Plugin Configuration File Data
		/// </summary>
		private Dictionary<Guid, byte[]> pluginSettings = new Dictionary<Guid, byte[]>();
		[OptionalField]
		private List<string> _multicastGroupIntervals = new List<string>();
		[Obsolete("Use the iCameRastreamSettingsProvider.GetMultiCAstport () service")]
		[OptionalField]
		private int _multicastPort = 4200;
		[OptionalField]
		private BotServiceSettings _botServiceSettings = new BotServiceSettings();
		/// <summary>
		/// The SMTP servers that scheduled reports are mailed through (SmtpServersProvider)
		/// </summary>
		[OptionalField]
		private List<Email.SmtpServer> _smtpServers = new List<Email.SmtpServer>();
		/// <summary>
		/// The logger name
		/// </summary>
		public static readonly string LoggerName = "CommonConfig";

		[OptionalField]
		private bool _needUseIncreasedUpdateIntervals;

		/// <summary>
		/// Class Constructor
		/// </summary>
		/// <param name="rootPassHash">An MD5 hash of the root password in string form</param>
		public CommonConfig(string rootPassHash = "")
		{
			// Builds a new configuration with a fresh Id and critical revision id, the default
			// name and a UTC timestamp. It creates one admin group with root permissions and one
			// user in that group. The superuser credentials are generated last.
			id = Guid.NewGuid();
			_criticalRevId = Guid.NewGuid();
			name = Localization.Strings.Common.Config.CommonConfig.DefaultName;
			TimeStamp = DateTime.UtcNow;

			// Admin Group Creation
			var uGroup = new UserGroup { Name = Localization.Strings.Common.Config.CommonConfig.DefaultAdminsGroupName };
			uGroup.GrantRootPermissions();
			userGroups.Add(uGroup);

			// Creation of the new user and its addition to the Admins group.
			AuthInfo authInfo = AuthInfo.GetDefault();
			// The login name comes from AuthInfo.GetDefault, and the password hash is stored
			// exactly as passed in.
			var user = new User { Name = authInfo.UserName, PassHash = rootPassHash, Group = uGroup };
			users.Add(user);

			// Generating login credentials for the superuser,
			// who has full access to the configuration.
			GenerateSuperUserCredentials();
		}

		/// <summary>
		/// Generates random login credentials for the superuser.
		/// </summary>
		private void GenerateSuperUserCredentials()
		{
			// Fills two 21-byte buffers from the cryptographic generator. If that throws, the
			// error is logged and a System.Random seeded from a new Guid's hash code fills them
			// instead. The first 8 bytes of each buffer are then overwritten with bytes from a new
			// Guid. Each buffer is read as UTF-8 text, and the MD5Helper hashes of those strings
			// become SuperUser and SuperPass, so the raw bytes are not kept.
			byte[] userBytes = new byte[21];
			byte[] passBytes = new byte[21];
			try
			{
				var rng = new RNGCryptoServiceProvider();
				rng.GetBytes(userBytes);
				rng.GetBytes(passBytes);
			}
			catch (Exception ex)
			{
				LogHost.LogException(ex, "dsfimdfsmsdfdkfskfds");
				var random = new Random(Guid.NewGuid().GetHashCode());
				random.NextBytes(userBytes);
				random.NextBytes(passBytes);
			}
			Buffer.BlockCopy(Guid.NewGuid().ToByteArray(), 0, userBytes, 0, 8);
			Buffer.BlockCopy(Guid.NewGuid().ToByteArray(), 0, passBytes, 0, 8);
			SuperUser = MD5Helper.MD5Hash(Encoding.UTF8.GetString(userBytes));
			SuperPass = MD5Helper.MD5Hash(Encoding.UTF8.GetString(passBytes));
		}

		/// <summary>
		/// Configuration identifier.
		/// </summary>
		public Guid Id
		{
			get { return id; }
			set { id = value; }
		}

		public MonitoringInfo MonitoringInfo
		{
			get { return _monitoringInfo; }
			set { _monitoringInfo = value; }
		}

		/// <summary>
		/// Previous configuration revision Id.
		/// </summary>
		public Guid PrevRevId
		{
			get { return _prevRevId; }
			set { _prevRevId = value; }
		}
		/// <summary>
		/// Configuration Name.
		/// </summary>
		public string Name
		{
			get { return name; }
			set { name = value; }
		}
		/// <summary>
		/// Configuration revision Id.
		/// </summary>
		public Guid RevId
		{
			get { return revId; }
			set { revId = value; }
		}

		/// <summary>
		/// Configuration Revision Number.
		/// </summary>
		public int RevNum
		{
			get { return revNum; }
			set { revNum = value; }
		}
		/// <summary>
		/// Last change time.
		/// </summary>
		public DateTime TimeStamp
		{
			get { return timeStamp; }
			set { timeStamp = value; }
		}

		/// <summary>
		/// System edition.
		/// </summary>
		public SystemEditions SystemEdition
		{
			get { return systemEdition; }
			set { systemEdition = value; }
		}


		/// <summary>
		/// Configuration of the computer interaction module with the GIS system
		/// </summary>
		public GisConfig GisConfig
		{
			get { return _gisConfig; }
			set { _gisConfig = value; }
		}

		public ProductEditions ProductEdition
		{
			get { return _productEdition; }
			set { _productEdition = value; }
		}

		public bool OnlySecureConnectionsAllowedForInternalClients
		{
			get { return _onlySecureConnectionsAllowedForInternalClients; }
			set { _onlySecureConnectionsAllowedForInternalClients = value; }
		}

		/// <summary>
		/// The main settings of the cloud service integration
		/// </summary>
		public CloudSettings CloudSettings
		{
			get { return _cloudSettings; }
			set { _cloudSettings = value; }
		}

		public Config.Services.ArchiveServiceSettings ArchiveServiceSettings
		{
			get { return _archiveServiceSettings; }
			set { _archiveServiceSettings = value; }
		}

		/// <summary>
		/// the collection of all existing channels in the system.
		/// </summary>
		public ChannelsConfig ChannelsConfig
		{
			get
			{
				return channelsConfig;
			}
		}

		#region Servers

		/// <summary>
		/// servers and network archives which are registered in the configuration.
		/// </summary>
		public IEnumerable<SecServer> Servers
		{
			get
			{
				return servers.Values;
			}
		}

		public List<string> MulticastGroupIntervals
		{
			get { return _multicastGroupIntervals; }
			set { _multicastGroupIntervals = value; }
		}

		/// <summary>
		/// Amount of serivces registered in the configuration
		/// </summary>
		public int ServersCount
		{
			get
			{
				return servers.Count;
			}
		}

		public BotServiceSettings BotServiceSettings
		{
			get { return _botServiceSettings; }
			set { _botServiceSettings = value; }
		}

		/// <summary>
		/// get a service by identifier
		/// </summary>
		public SecServer GetServer(Guid serverId)
		{
			// Returns null for an unknown Id, the same result as GetServerOrNull.
			if (servers.ContainsKey(serverId))
			{
				return servers[serverId];
			}
			return null;
		}

		/// <summary>
		/// get a Service by Identifier or null
		/// </summary>
		/// <remarks>
		/// <para>
		/// if it does not have a service with this identifier, it returns null
		/// </para>
		/// </remarks>
		public SecServer GetServerOrNull(Guid serverId)
		{
			return servers.ContainsKey(serverId) ? servers[serverId] : null;
		}

		/// <summary>
		/// find the service by specified ip / port address. Returns null, if no service is found
		/// </summary>
		public SecServer GetServer(string serverIp, int serverPort)
		{
			// Returns the first server, in dictionary order, that matches on its internal Ip and
			// Port or on its ExternalIp and ExternalPort. The address comparison ignores case, and
			// the port must be equal. Null means no server matched.
			foreach (SecServer s in servers.Values)
			{
				ServerNetworkInfo netParams = s.ServerNetworkInfo;
				if ((string.Compare(netParams.Ip, serverIp, StringComparison.OrdinalIgnoreCase) == 0 && netParams.Port == serverPort) ||
					(string.Compare(netParams.ExternalIp, serverIp, StringComparison.OrdinalIgnoreCase) == 0 && netParams.ExternalPort == serverPort))
				{
					return s;
				}
			}
			return null;
		}

		/// <summary>
		/// get the first service from the configuration
		/// </summary>
		public SecServer GetMainServer()
		{
			// The first server in enumeration order, so ServerMoveUp and ServerMoveDown change
			// which server is returned. Returns null when no servers are registered.
			return servers.Count > 0 ? servers.Values.First() : null;
		}

		#endregion //Servers

		#region plans

		/// <summary>
		/// get plans for the plan tree by identifier
		/// </summary>
		public Plan GetPlanById(Guid planId)
		{
			// Throws ArgumentException rather than returning null when no plan has this Id. If
			// several plans share the Id, the first is returned.
			if (!Plans.Exists(plan => plan.Id == planId))
			{
				throw new ArgumentException(string.Format("Plan with identifier {0} not found in configuration", planId), "planId");
			}
			else
			{
				return Plans.First(plan => plan.Id == planId);
			}
		}
		#endregion //plans

		#region users

		/// <summary>
		/// all users registered in the configuration.
		/// </summary>
		public IEnumerable<User> Users
		{
			get
			{
				return users;
			}
		}

		/// <summary>
		/// number of all users registered in the configuration.
		/// </summary>
		public int UsersCount
		{
			get
			{
				return users.Count;
			}
		}

		#endregion // users

		#region Groups

		/// <summary>
		/// all user groups registered in the configuration
		/// </summary>
		public IEnumerable<UserGroup> UserGroups
		{
			get
			{
				return userGroups;
			}
		}

		/// <summary>
		/// number of user groups registered in the configuration
		/// </summary>
		public int UserGroupsCount
		{
			get
			{
				return userGroups.Count;
			}
		}

		#endregion //Groups

		#region Maps

		/// <summary>
		/// all maps registered in the configuration
		/// </summary>
		public IEnumerable<SecMap> SecMaps
		{
			get
			{
				return secMaps;
			}
		}

		/// <summary>
		/// amount of maps registered in the configuration
		/// </summary>
		public int SecMapsCount
		{
			get
			{
				return secMaps.Count;
			}
		}

		#endregion //Maps

		#region Map switches

		/// <summary>
		/// all switches of the maps registered in the configuration
		/// </summary>
		public IEnumerable<SecMapsSwitcher> SecMapsSwitchers
		{
			get
			{
				return mapsSwitchers;
			}
		}

		public SecMapsSwitcher FindMapSwitcher(Guid secMapId)
		{
			return mapsSwitchers.FirstOrDefault(map => map.Id == secMapId);
		}
		/// <summary>
		/// number of maps switches registered in the configuration
		/// </summary>
		public int SecMapsSwitchersCount
		{
			get
			{
				return mapsSwitchers.Count;
			}
		}


		#endregion

		public SerializableList<ArchiveMarkCategory> ArchiveMarkCategories
		{
			get { return _archiveMarkCategories; }
			set { _archiveMarkCategories = value; }
		}

		[OptionalField]
		private SerializableList<ArchiveMarkCategory> _archiveMarkCategories;

		public bool NeedUseIncreasedUpdateIntervals
		{
			get { return _needUseIncreasedUpdateIntervals; }
			set { _needUseIncreasedUpdateIntervals = value; }
		}
		public bool UserGroupHasSecServer(Guid userGroupId, Guid serverId)
		{
			// Servers are deny-listed per group, so a group with no entry is allowed every server.
			if (!_usersGroupToForbiddenServersMap.ContainsKey(userGroupId))
			{
				return true;
			}
			return !_usersGroupToForbiddenServersMap[userGroupId].Contains(serverId);
		}

		public SystemActionsSettings SystemActionsSettings
		{
			get { return _systemActionsSettings; }
			set { _systemActionsSettings = value; }
		}
		public List<Email.SmtpServer> SmtpServers
		{
			get { return _smtpServers; }
			set { _smtpServers = value; }
		}
		public ServersReservingSettings ServersReservingSettings
		{
			get { return _serversReservingSettings; }
			set { _serversReservingSettings = value; }
		}

		[OptionalField]
		private bool _considerTimeZones;

		public bool ConsiderTimeZones
		{
			get { return _considerTimeZones; }
			set { _considerTimeZones = value; }
		}


		public List<SecMap> GetUsersGroupSecMaps(Guid usersGroupId)
		{
			// When the group has an entry, the stored list itself is returned, so changes made by
			// the caller alter the configuration. Otherwise a new empty list is returned.
			var usersGroupSecMaps = new List<SecMap>();

			if (_userGroupSecMaps.ContainsKey(usersGroupId))
			{

				usersGroupSecMaps = _userGroupSecMaps[usersGroupId];
			}

			return usersGroupSecMaps;
		}

		public bool UserGroupHasSecMap(Guid userGroupId, SecMap secMap)
		{
			// Maps are allow-listed, so a group with no entry has no map, the opposite default
			// from UserGroupHasSecServer. Membership uses List.Contains, so SecMap equality
			// decides the result.
			if (!_userGroupSecMaps.ContainsKey(userGroupId))
			{
				return false;
			}

			return _userGroupSecMaps[userGroupId].Contains(secMap);
		}
		public SecMap GetMapByName(string name)
		{
			SecMap retSecMap = null;
			// Matches the exact, case-sensitive name. The first matching map is returned, and null
			// means none matched.
			foreach (SecMap secMap in secMaps)
			{
				if (secMap.Name == name)
				{
					retSecMap = secMap;
					break;
				}
			}
			return retSecMap;
		}

		public void FillShortUserInfo(List<User> usersToAdd)
		{
			// Replaces the stored dictionary instead of merging into it. When users share an Id,
			// the first one is kept. The legacy _cuttedUserInfo is rebuilt from the result as a
			// map from Id to Name.
			_shortUserInfos = new Dictionary<Guid, ShortUserInfo>();
			foreach (User user in usersToAdd)
			{
				if (!_shortUserInfos.ContainsKey(user.Id))
				{
					ShortUserInfo shortUsrInfo = new ShortUserInfo { Id = user.Id, Name = user.Name, DisplayName = user.DisplayName };
					_shortUserInfos.Add(user.Id, shortUsrInfo);
				}
			}
			_cuttedUserInfo = _shortUserInfos.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.Name);
		}
		
		public Dictionary<Guid, ShortUserInfo> GetAllUsersInfo()
		{
			var allUsrInfos = new Dictionary<Guid, ShortUserInfo>();
			// When _shortUserInfos is set, the returned dictionary is that same stored instance,
			// so users added below stay in it after the call. Users are read from a ToList
			// snapshot, and only Ids not yet present are added.
			if (_shortUserInfos != null)
			{
				allUsrInfos = _shortUserInfos;
			}
			if (users != null)
			{
				foreach (var user in users.ToList())
				{
					if (!allUsrInfos.ContainsKey(user.Id))
					{
						ShortUserInfo shortUsrInfo = new ShortUserInfo { Id = user.Id, Name = user.Name, DisplayName = user.DisplayName };
						allUsrInfos.Add(user.Id, shortUsrInfo);
					}
				}
			}

			return allUsrInfos;
		}
		public bool AreViewsExistForUserGroup(Guid userGroupId)
		{
			//Available cards
			var secMapsForGroup = _userGroupSecMaps.ContainsKey(userGroupId) ? _userGroupSecMaps[userGroupId] : new List<SecMap>();
			// A group with no allowed maps has no views.
			if (!secMapsForGroup.Any())
				return false;

			//Available cameras
			Dictionary<Guid, ChannelBindings> channelsForGroup = new Dictionary<Guid, ChannelBindings>();
			// Collects the channels whose real-time access is not forbidden for the group.
			foreach (var chBind in ChannelsBindings)
			{
				var chBinding = chBind.Value;
				if (!chBinding.ForbiddenGroupsRT.Any(group => group.Id == userGroupId))
					channelsForGroup.Add(chBind.Key, chBinding);
			}
			if (!channelsForGroup.Any())
				return false;

			// Returns true as soon as one allowed map is bound to one of those channels, and false
			// after checking every pair.
			foreach (SecMap secMap in secMapsForGroup)
				foreach (var chDef in channelsForGroup)
				{
					ChannelBindings chBinding = chDef.Value;
					if (chBinding.MapContainsSecMap(secMap) &&
						!chBinding.ForbiddenGroupsRT.Any(group => group.Id == userGroupId))
						return true;
				}

			return false;
		}
		public void ClearSecMaps()
		{
			// Empties only the secMaps list. RemoveMap is the path that also removes a map from
			// group lists, channel bindings and switchers.
			secMaps.Clear();
		}
		public void ClearMapSwitchers()
		{
			mapsSwitchers.Clear();
		}

		/// <summary>
		/// Plugin Configuration File Data
		/// </summary>
		public Dictionary<Guid, byte[]> PluginSettings
		{
			get { return pluginSettings; }
			set { pluginSettings = value; }
		}
		/// <param name="ignoreUserGroup"> Ignore tha userGroup</param>
		public void NotifyChannelsConfigChanged(UserGroup ignoreUserGroup = null)
		{
			// Need to fix the binding. When you remove the camera, you must remove the cam binding;
			// when added, it is necessary to add.
			List<Guid> removeList = new List<Guid>();
			// Differences are collected in two passes before ChannelsBindings is edited, because a
			// Dictionary cannot be modified while its keys are being enumerated.
			List<Guid> addList = new List<Guid>();
			foreach (Guid id in ChannelsBindings.Keys)
			{
				if (!ChannelsConfig.secChannels.ContainsKey(id))
				{
					removeList.Add(id);
				}
			}
			foreach (Guid id in ChannelsConfig.secChannels.Keys)
			{
				if (!ChannelsBindings.ContainsKey(id))
				{
					addList.Add(id);
				}
			}
			foreach (Guid id in removeList)
			{
				ChannelsBindings.Remove(id);
			}
			//add new ch to bindings
			//default binding - new channel is available for all groups except minimal rights
			foreach (Guid id in addList)
			{
				// Each new channel's binding starts with three forbidden lists built from every
				// group except ignoreUserGroup. A group with CanAccessNewCamera false is forbidden
				// real-time, archive and configuration access. A group that is not an admin is
				// also forbidden configuration. An admin group that can access new cameras lands
				// in no list.
				List<UserGroup> forbiddenGroupsRT = new List<UserGroup>();
				List<UserGroup> forbiddenGroupsArchive = new List<UserGroup>();
				List<UserGroup> forbiddenGroupsConfig = new List<UserGroup>();
				if (UserGroups != null)
				{
					foreach (UserGroup group in UserGroups.Where(group => !Equals(group, ignoreUserGroup)))
					{
						if (!group.CanAccessNewCamera)
						{
							forbiddenGroupsRT.Add(group);
							forbiddenGroupsArchive.Add(group);
							forbiddenGroupsConfig.Add(group);
						}
						if (!group.IsAdmin)
						{
							forbiddenGroupsConfig.Add(group);
						}
					}
				}
				var addBind = new ChannelBindings(forbiddenGroupsRT, forbiddenGroupsArchive, forbiddenGroupsConfig);
				ChannelsBindings.Add(id, addBind);
			}
			// The dictionary is replaced by a copy after editing, so code that holds the previous
			// ChannelsBindings instance does not see later changes.
			ChannelsBindings = new Dictionary<Guid, ChannelBindings>(ChannelsBindings);
		}
		public UserGroup GetGroupByName(string Name)
		{
			// Matches the exact, case-sensitive name. Returns the first matching group, or null.
			foreach (UserGroup g in UserGroups)
			{
				if (g.Name == Name)
				{
					return g;
				}
			}
			return null;
		}
		public UserGroup GetGroupById(Guid id)
		{
			foreach (UserGroup g in UserGroups)
			{
				if (g.Id == id)
				{
					return g;
				}
			}
			return null;
		}
		public User GetUserByName(string name)
		{
			foreach (User user in Users)
			{
				if (user.Name == name)
				{
					return user;
				}
			}
			return null;
		}
		public User GetUserById(Guid id)
		{
			foreach (User user in Users)
			{
				if (user.Id == id)
				{
					return user;
				}
			}
			return null;
		}
		/// <summary>
		/// The bindings are brought back in line immediately. Bindings of channels absent from
		/// chConf are dropped, and new channels get default bindings.
		/// </summary>
		public void SetChannelsConfig(ChannelsConfig chConf)
		{
			channelsConfig = chConf;
			NotifyChannelsConfigChanged();
		}
		public void AddServerAndForbidForOtherJuniorAdmins(Guid userGroupId, SecServer server)
		{
			// AddServer runs first and throws on a duplicate Id before any group is changed. Every
			// group that is neither userGroupId nor an admin then has the server forbidden.
			AddServer(server);
			//Server is forbidden for all groups that don't belong to this group
			//Exception: all admins have access
			foreach (var userGroup in UserGroups.Where(userGroup => userGroup.Id != userGroupId && !userGroup.IsAdmin))
			{
				ForbidServer(userGroup.Id, server.Id);
			}
		}
		public void AddServer(SecServer server)
		{
			// Dictionary.Add throws ArgumentException when a server with the same Id is already
			// registered.
			servers.Add(server.Id, server);
		}
		public void RemoveServer(SecServer server)
		{
			// Throws for an unknown server. Otherwise its Id is removed from every group's deny
			// list, so no deny entry for it remains.
			if (!servers.Remove(server.Id))
			{
				throw new GardalorException("Not an existing server is specified.");
			}
			//checking the server into the group permissions
			foreach (List<Guid> values in _usersGroupToForbiddenServersMap.Values)
			{
				if (values.Contains(server.Id))
				{
					//delete the server from the group rights
					values.Remove(server.Id);
				}
			}
		}
		public void AddUser(User user)
		{
			users.Add(user);
		}
		public void MoveUser(int oldIndex, int newIndex)
		{
			// Swaps the two users instead of shifting the ones between them: with users A,B,C,D,
			// MoveUser(0,2) gives C,B,A,D. An index out of range throws
			// ArgumentOutOfRangeException.
			User oldIndexUser = users[oldIndex];
			User newIndexUser = users[newIndex];

			users[oldIndex] = newIndexUser;
			users[newIndex] = oldIndexUser;
		}
		public void RemoveUser(User user)
		{
			// Removal uses List.Remove, so User equality decides which entry goes. A user that is
			// not found throws GardalorException.
			if (!users.Remove(user))
			{
				throw new GardalorException("Error deleting a user");
			}
		}
		public void RemoveUsers(List<User> usersToRemove)
		{
			// Stops at the first user that is not found, and users removed before it stay removed.
			// The list is then replaced by a copy.
			foreach (User user in usersToRemove)
			{
				RemoveUser(user);
			}

			users = new List<User>(users);
		}

		
		public bool UserExists(string userName)
		{
			foreach (User user in Users)
			{
				if (user.Name == userName)
				{
					return true;
				}
			}
			return false;
		}
		public bool UserExists(Guid id)
		{
			foreach (User user in Users)
			{
				if (user.Id == id)
				{
					return true;
				}
			}
			return false;
		}		
		public User GetAuthorizedUser(AuthInfo authInfo)
		{
			// In the PrivateDeveloper demo mode, CommonConfigHelper.CurrentUser is returned
			// without checking the credentials.
			if (DemoSetup.CurrentDemoMode == DemoMode.DemoMode.PrivateDeveloper)
			{
				return CommonConfigHelper.CurrentUser;
			}
			// A null users list is treated as empty, so the authorizers always receive a list.
			IList<User> usersList = users;
			if (usersList == null)
			{
				usersList = new List<User>();
			}

			// Dispatches by user type. Cloud logins use AuthorizedUserProvider with CloudSettings,
			// and internal logins use UserAuthorizer. The three Active Directory variants use
			// ActiveDirectoryAuthorizer with TimeStamp.Ticks, and they return null when that
			// feature is disabled. Any other type returns null.
			switch (authInfo.UserType)
			{
				case UserType.Cloud:
					var cloudIntegrationAuthenticationService = new AuthorizedUserProvider();
					return cloudIntegrationAuthenticationService.GetAuthorizedUser(authInfo, CloudSettings, usersList);

				case UserType.Internal:
					return UserAuthorizer.GetAuthorizedUser(authInfo, usersList);

				case UserType.ActiveDirectory:
				case UserType.ActiveDirectoryWithEncodedPassword:
				case UserType.ActiveDirectoryWithEncryptedPassword:
					if (ProductContext.DisabledFeatures.ActiveDirectoryAuthentication)
					{
						return null;
					}

					return ActiveDirectoryAuthorizer.GetAuthorizedUser(authInfo, usersList, TimeStamp.Ticks);
			}
			return null;
		}
		/// <summary>
		/// There is one (!) common super user for a whole configuration.
		/// It is used to ensure that the administrator
		/// of the system is not denied access to the system.
		/// </summary>
		public bool CheckSuperUser(AuthInfo authInfo)
		{
			// The login must match exactly and case-sensitively. The password comparison uses
			// ordinal rules that ignore case, so a password differing from SuperPass only in
			// letter case is accepted.
			if(string.IsNullOrEmpty(SuperUser))
				return false; //super user was not generated.

			bool userMatch = authInfo.UserName == SuperUser;
			return userMatch && authInfo.Password.Equals(SuperPass, StringComparison.OrdinalIgnoreCase);
		}

		public User FindUserByAuthInfo(AuthInfo authInfo)
		{
			// Cloud logins always go through full authorisation, whatever the number
			// of users.
			if (authInfo.UserType == UserType.Cloud)
			{
				return GetAuthorizedUser(authInfo);
			}
			// With more than one user, the lookup goes through Active Directory matching.
			if (users.Count > 1)
			{
				return FindExternalUserInMultyUserConfig(authInfo, users);
			}

			// Exactly one user is expected here, and Single throws InvalidOperationException on an
			// empty list. An internal user is returned as is. An external user must be an
			// ActiveDirectoryUser or an ActiveDirectoryGroup, otherwise the cast throws
			// InvalidCastException. A copy carrying the new authInfo is returned.
			var user = users.Single();
			if (!user.IsExternal)
				return user;
			User externalUser = user as ActiveDirectoryUser;
			if (externalUser == null)
				externalUser = (ActiveDirectoryGroup) user;
			return ActiveDirectoryUser.CreateFromExistingWithNewAuthInfo(externalUser, authInfo);
		}

		private User FindExternalUserInMultyUserConfig(AuthInfo authInfo, IList<User> users)
		{
			// Order of preference: an ActiveDirectoryUser whose FullUserName equals the login
			// ignoring case, then the only ActiveDirectoryGroup when exactly one exists, and
			// otherwise full authorization through ActiveDirectoryAuthorizer.
			var adUserInConfig = FindAdUserByName(authInfo, users);
			if (adUserInConfig != null)
				return adUserInConfig;
			var adGroupsInConfig = users.OfType<ActiveDirectoryGroup>().ToList();
			if (adGroupsInConfig.Count == 1)
				return ActiveDirectoryUser.CreateFromExistingWithNewAuthInfo(adGroupsInConfig.First(), authInfo);
			return ActiveDirectoryAuthorizer.GetAuthorizedUser(authInfo, users, TimeStamp.Ticks);
		}

		private User FindAdUserByName(AuthInfo authInfo, IList<User> usersList)
		{
			var user = usersList.OfType<ActiveDirectoryUser>()
				.FirstOrDefault(u => string.Equals(u.FullUserName, authInfo.UserName, StringComparison.InvariantCultureIgnoreCase));
			if (user != null)
				return ActiveDirectoryUser.CreateFromExistingWithNewAuthInfo(user, authInfo);
			return null;
		}

		public void AddUserGroup(UserGroup userGroup)
		{
			userGroups.Add(userGroup);
			// A new group is granted every map that exists at this point.
			foreach (SecMap map in SecMaps)
			{
				// all user's group are allowed to obtain access to cards.
				AllowSecMap(userGroup.Id, map);
			}
		}
		public void RemoveUserGroup(UserGroup userGroup)
		{
			// Since deleted a user group, we deprive him of its access to cards.
			// When adding a groups, on the contrary, we give access to cards to ALL user's group.
			foreach (SecMap secMap in SecMaps)
			{
				// Map access is withdrawn first. The group's entry in _userGroupSecMaps is left
				// behind as a list, and only RemoveUserGroups deletes the entry itself.
				ForbidSecMap(userGroup.Id, secMap);
			}
			if (!userGroups.Remove(userGroup))
			{
				throw new GardalorException("Error deleting a group");
			}
			//-- deleting a user group entails the removal of its cameras access restrictions.
			foreach (var channelBindings in ChannelsBindings.Values)
			{
				// Every channel restriction naming the group is lifted for all three kinds of
				// access, so CheckConfigIntegrity finds no binding that refers to the missing
				// group.
				channelBindings.AllowRealTimeForGroup(userGroup);
				channelBindings.AllowArchiveForGroup(userGroup);
				channelBindings.AllowConfigureForGroup(userGroup);
			}

			// Users of the group are matched by group Id and removed through RemoveUser. The
			// ToList snapshot allows users to change while the loop runs.
			users.Where(u => u.Group.Id == userGroup.Id).ToList().ForEach(RemoveUser);
		}
		public void RemoveUserGroups(List<UserGroup> userGroupsToRemove)
		{
			// Besides RemoveUserGroup, each group's map entry and server entry are deleted. The
			// three collections are then replaced by copies.
			foreach (UserGroup userGroup in userGroupsToRemove)
			{
				RemoveUserGroup(userGroup);
				_userGroupSecMaps.Remove(userGroup.Id);
				_usersGroupToForbiddenServersMap.Remove(userGroup.Id);
			}
			_userGroupSecMaps = new Dictionary<Guid, List<SecMap>>(_userGroupSecMaps);
			_usersGroupToForbiddenServersMap = new Dictionary<Guid, List<Guid>>(_usersGroupToForbiddenServersMap);
			userGroups = new List<UserGroup>(userGroups);
		}
		public bool UserGroupExists(string groupName)
		{
			foreach (UserGroup group in UserGroups)
			{
				if (group.Name == groupName)
				{
					return true;
				}
			}
			return false;
		}
		public bool UserGroupExists(Guid id)
		{
			foreach (UserGroup group in UserGroups)
			{
				if (group.Id == id)
				{
					return true;
				}
			}
			return false;
		}
		public bool UserGroupHasUsers(UserGroup userGroup)
		{
			foreach (User user in Users)
			{
				// Compares by reference, not by Id, so a different UserGroup instance with the
				// same Id does not count.
				if (ReferenceEquals(user.Group, userGroup))
				{
					return true;
				}
			}
			return false;
		}
		public void ForbidRTchannel(Guid chId, UserGroup group)
		{
			if (!ChannelsBindings.ContainsKey(chId))
			{
				throw new GardalorException("Non-existent channel is set.");
			}

			// Membership here uses List.Contains and UserGroup equality, while AllowRTchannel and
			// several others compare Ids.
			if (!userGroups.Contains(group))
			{
				throw new GardalorException("A non-existent group is given.");
			}
			ChannelsBindings[chId].ForbidRealTimeForGroup(group);
		}
		public void AllowRTchannel(Guid chId, UserGroup group)
		{
			if (!ChannelsBindings.ContainsKey(chId))
			{
				throw new GardalorException("Non-existent channel is set.");
			}

			if (userGroups.All(a => a.Id != group.Id))
			{
				throw new GardalorException("A non-existent group is given.");
			}
			ChannelsBindings[chId].AllowRealTimeForGroup(group);
		}
		public void ForbidArchiveChannel(Guid chId, UserGroup group)
		{
			if (!ChannelsBindings.ContainsKey(chId))
			{
				throw new GardalorException("Non-existent channel is set.");
			}

			if (userGroups.All(a => a.Id != group.Id))
			{
				throw new GardalorException("A non-existent group is given.");
			}
			ChannelsBindings[chId].ForbidArchiveForGroup(group);
		}
		public void AllowArchiveChannel(Guid chId, UserGroup group)
		{
			if (!ChannelsBindings.ContainsKey(chId))
			{
				throw new GardalorException("Non-existent channel is set.");
			}

			if (!userGroups.Contains(group))
			{
				throw new GardalorException("A non-existent group is given.");
			}
			ChannelsBindings[chId].AllowArchiveForGroup(group);
		}
		public void ForbidChannelToConfigure(Guid chId, UserGroup group)
		{
			if (!ChannelsBindings.ContainsKey(chId))
			{
				throw new GardalorException("Non-existent channel is set.");
			}

			if (userGroups.All(a => a.Id != group.Id))
			{
				throw new GardalorException("A non-existent group is given.");
			}
			ChannelsBindings[chId].ForbidConfigureForGroup(group);
		}
		public void AllowChannelToConfigure(Guid chId, UserGroup group)
		{
			if (!ChannelsBindings.ContainsKey(chId))
			{
				throw new GardalorException("Non-existent channel is set.");
			}

			if (userGroups.All(a => a.Id != group.Id))
			{
				throw new GardalorException("A non-existent group is given.");
			}
			ChannelsBindings[chId].AllowConfigureForGroup(group);
		}
		
		public void AllowServer(Guid groupId, Guid serverId)
		{
			// Does nothing when the group has no deny entry or the server is not in it.
			if (!_usersGroupToForbiddenServersMap.ContainsKey(groupId))
			{
				return;
			}
			List<Guid> servers = _usersGroupToForbiddenServersMap[groupId];
			if (!servers.Contains(serverId))
			{
				return;
			}
			servers.Remove(serverId);

		}
		public void ForbidServer(Guid groupId, Guid serverId)
		{
			// Creates the deny entry on first use and never adds the same server twice.
			if (!_usersGroupToForbiddenServersMap.ContainsKey(groupId))
			{
				_usersGroupToForbiddenServersMap[groupId] = new List<Guid> { serverId };
				return;
			}
			List<Guid> servers = _usersGroupToForbiddenServersMap[groupId];
			if (servers.Contains(serverId))
			{
				return;
			}
			servers.Add(serverId);
		}
		public void AddMap(SecMap map)
		{
			// A map already in the list is ignored. A new map is granted to every existing group.
			if (!secMaps.Contains(map))
			{
				secMaps.Add(map);
				// all user's group are allowed to obtain access to cards.
				foreach (UserGroup group in UserGroups)
				{
					AllowSecMap(group.Id, map);
				}
			}
		}
		public void AllowSecMap(Guid userGroupId, SecMap map)
		{
			// Creates the group's allow-list on first use and skips duplicates.
			if (_userGroupSecMaps.ContainsKey(userGroupId))
			{
				List<SecMap> maps = _userGroupSecMaps[userGroupId];
				if (maps.Contains(map))
				{
					return;
				}
				maps.Add(map);
			}
			else
			{
				_userGroupSecMaps.Add(userGroupId, new List<SecMap> { map });
			}
		}
		public void ForbidSecMap(Guid userGroupId, SecMap map)
		{
			if (!_userGroupSecMaps.ContainsKey(userGroupId))
			{
				return;
			}
			List<SecMap> maps = _userGroupSecMaps[userGroupId];
			if (maps.Contains(map))
			{
				maps.Remove(map);
			}
		}
		/// <summary>
		/// Before the map leaves secMaps, it is removed from every group's allow-list, every
		/// channel binding and every switcher. After this, CheckConfigIntegrity finds no channel
		/// bound to a missing map.
		/// </summary>
		public void RemoveMap(SecMap map)
		{
			// we need to ensure that there is no card in Forbidden and allowed cards lists.
			// simply because we delete the object.
			foreach (UserGroup group in UserGroups)
			{
				ForbidSecMap(group.Id, map);
			}
			foreach (var chref in ChannelsBindings.Values)
			{
				if (chref.MapContainsSecMap(map))
				{
					chref.MapRemoveSecMap(map);
				}
			}
			List<SecMapsSwitcher> switchersToDelete = SecMapsSwitchers.Where(mapSwither => mapSwither.Maps.Contains(map)).ToList();
			foreach (var switcher in switchersToDelete)
			{
				switcher.Maps.Remove(map);
			}
			secMaps.Remove(map);
		}
		public void AddMapSwitcher(SecMapsSwitcher mapSwitcher)
		{
			if (!mapsSwitchers.Contains(mapSwitcher))
			{
				mapsSwitchers.Add(mapSwitcher);
			}
		}
		public void RemoveMapSwitcher(SecMapsSwitcher mapSwitcher)
		{
			mapsSwitchers.Remove(mapSwitcher);
		}
		
		public void BindChannelToMap(Guid channelId, SecMap map, int index)
		{
			// ChannelsBindings[channelId] throws KeyNotFoundException for a channel without a
			// binding. A map that is already bound has its index changed, and otherwise the map is
			// added at index.
			if (ChannelsBindings[channelId].MapContainsSecMap(map))
				ChannelsBindings[channelId].MapSetIndexBySecMap(map, index); //promote
			else
				ChannelsBindings[channelId].MapAdd(map, index);
		}
		public void UnbindChannelFromMap(Guid channelId, SecMap map)
		{
			if (ChannelsBindings[channelId].MapContainsSecMap(map))
				ChannelsBindings[channelId].MapRemoveSecMap(map);
		}
		public bool MoveMapUp(SecMap map)
		{
			try
			{
				// IndexOf returns -1 for an absent map and 0 for the first, and both count as
				// success without any change. With maps A,B,C, moving C removes index 2 and
				// reinserts at 1, giving A,C,B. Exceptions are logged and reported as false.
				int previousIndex = secMaps.IndexOf(map);
				if (previousIndex < 1)
				{
					return true;
				}
				secMaps.RemoveAt(previousIndex);
				secMaps.Insert(previousIndex - 1, map);
				return true;
			}
			catch (Exception ex)
			{
				LogHost.LogException(ex, "");
				return false;
			}
		}
		public bool MoveMapDown(SecMap map)
		{
			try
			{
				// A map that is absent (-1) or already last leaves the list unchanged and returns
				// true. With A,B,C, moving A gives B,A,C.
				int previousIndex = secMaps.IndexOf(map);
				if (previousIndex < 0 || previousIndex >= secMaps.Count - 1)
				{
					return true;
				}
				secMaps.RemoveAt(previousIndex);
				secMaps.Insert(previousIndex + 1, map);
				return true;
			}
			catch (Exception ex)
			{
				LogHost.LogException(ex, "");
				return false;
			}
		}
		public bool MoveMapsSwitcherUp(SecMapsSwitcher mapSwitcher)
		{
			try
			{
				// Follows the same index rules as MoveMapUp, applied to map switchers.
				int previousIndex = mapsSwitchers.IndexOf(mapSwitcher);
				if (previousIndex < 1)
				{
					return true;
				}
				mapsSwitchers.RemoveAt(previousIndex);
				mapsSwitchers.Insert(previousIndex - 1, mapSwitcher);
				return true;
			}
			catch (Exception ex)
			{
				LogHost.LogException(ex, "");
				return false;
			}

		}
		public bool MoveMapsSwitcherDown(SecMapsSwitcher mapSwitcher)
		{
			try
			{
				// Follows the same index rules as MoveMapDown, applied to map switchers.
				int previousIndex = mapsSwitchers.IndexOf(mapSwitcher);
				if (previousIndex < 0 || previousIndex >= mapsSwitchers.Count - 1)
				{
					return true;
				}
				mapsSwitchers.RemoveAt(previousIndex);
				mapsSwitchers.Insert(previousIndex + 1, mapSwitcher);
				return true;
			}
			catch (Exception ex)
			{
				LogHost.LogException(ex, "");
				return false;
			}
		}
		public List<SecChannel> GetServerChannels(Guid serverId)
		{
			var serverChannels = new List<SecChannel>();
			// Channels are selected by their binding's ServerId. A binding whose channel
			// GetChannel cannot find is skipped.
			foreach (var chId in ChannelsBindings.Keys)
			{
				if (ChannelsBindings[chId].ServerId != serverId)
				{
					continue;
				}
				var serverChannel = channelsConfig.GetChannel(chId);
				if (serverChannel != null)
				{
					serverChannels.Add(serverChannel);
				}
			}
			return serverChannels;
		}
		public List<SecChannel> GetUserRTChannel(User user)
		{
			var userRTchannels = new List<SecChannel>();
			foreach (SecChannel secChannel in channelsConfig.SecChannels)
			{
				// Every channel must have a binding, which NotifyChannelsConfigChanged maintains;
				// otherwise the indexer throws KeyNotFoundException. Access is judged by the
				// user's group.
				if (!ChannelsBindings[secChannel.Id].IsRealTimeForbidden(user.Group))
				{
					userRTchannels.Add(secChannel);
				}
			}
			return userRTchannels;
		}
		public List<SecChannel> GetUserArchiveChannel(User user)
		{
			var userArchivedChannels = new List<SecChannel>();
			foreach (SecChannel secChannel in channelsConfig.SecChannels)
			{
				if (!ChannelsBindings[secChannel.Id].IsArchiveForbidden(user.Group))
				{
					userArchivedChannels.Add(secChannel);
				}
			}
			return userArchivedChannels;
		}
		public List<SecChannel> GetAllowedToConfigureChannelsForUser(User user)
		{
			var userConfigurableChannels = new List<SecChannel>();
			foreach (SecChannel secChannel in channelsConfig.SecChannels)
			{
				if (!ChannelsBindings[secChannel.Id].IsConfigureForbidden(user.Group))
				{
					userConfigurableChannels.Add(secChannel);
				}
			}
			return userConfigurableChannels;
		}
		public List<SecChannel> GetUserRTorArchiveChannel(User user)
		{
			var userRTarchivedChannels = new List<SecChannel>();
			foreach (SecChannel secChannel in channelsConfig.SecChannels)
			{
				// A channel is included when either real-time or archive access is allowed.
				if (!ChannelsBindings[secChannel.Id].IsRealTimeForbidden(user.Group) ||
					!ChannelsBindings[secChannel.Id].IsArchiveForbidden(user.Group))
				{
					userRTarchivedChannels.Add(secChannel);
				}
			}
			return userRTarchivedChannels;
		}
		public List<SecChannel> GetServerReservedChannels(Guid serverId)
		{
			var reservedChannels = new List<SecChannel>();
			foreach (var chId in ChannelsBindings.Keys)
			{
				if (ChannelsBindings[chId].ReservedServerId != serverId)
				{
					continue;
				}
				reservedChannels.Add(channelsConfig.GetChannel(chId));
			}
			return reservedChannels;
		}

		public List<SecChannel> GetServerVideoAnalyticsChannels(Guid serverId)
		{
			var reservedChannels = new List<SecChannel>();
			foreach (var chId in ChannelsBindings.Keys)
			{
				if (ChannelsBindings[chId].VideoAnalyticsServerId != serverId)
					continue;

				reservedChannels.Add(channelsConfig.GetChannel(chId));
			}
			return reservedChannels;
		}
		public List<SecChannel> GetServerPreviousChannels(Guid serverId)
		{
			var previousChannels = new List<SecChannel>();
			foreach (Guid chId in ChannelsBindings.Keys)
			{
				// Selects channels whose previous server is serverId but that are now on another
				// server.
				if (ChannelsBindings[chId].PreviousServerId != serverId ||
					ChannelsBindings[chId].ServerId == serverId)
				{
					continue;
				}
				SecChannel chOnPreviousServer = channelsConfig.GetChannel(chId);
				previousChannels.Add(chOnPreviousServer);
			}
			return previousChannels;
		}
		public bool IsReplicationServer(Guid serverId)
		{
			return Servers.Any(s => s.Id == serverId && s.IsReplicationServer);
		}
		public string GetServerName(Guid serverId)
		{
			SecServer server = Servers.FirstOrDefault(s => s.Id == serverId);
			// An unknown server gives an empty string.
			return server != null ? server.Name : string.Empty;
		}
		public string GetServerUrl(Guid serverId)
		{
			SecServer server = Servers.FirstOrDefault(s => s.Id == serverId);
			// Builds the URL from the server's Ip and Port through HttpHelper.BuildUrl, or returns
			// an empty string when the server is not found.
			return server != null ? HttpHelper.BuildUrl(server.Ip, server.Port) : string.Empty;
		}
		/// <summary>
		/// when the server is registered in the configuration
		/// </summary>
		public bool HasServer(Guid serverId)
		{
			return servers.ContainsKey(serverId);
		}

		/// <summary>
		/// URL-адрес сервера, к которому привязана указанная камера
		/// </summary>
		public string GetServerUrlByChannelId(Guid channelId)
		{
			// Any exception is logged and an empty string is returned. A channel bound to no
			// registered server also gives an empty string.
			try
			{
				SecServer server = GetServerByChannel(channelId);
				if (server != null)
				{
					return GetServerUrl(server.Id);
				}
			}
			catch (Exception ex)
			{
				LogHost.LogException(ex, "dfkdfkgkdkfgg");
			}
			return string.Empty;
		}

		#region Методы для работы с репликацией

		/// <summary>
		/// get a list of all channels stored on a specific network archive.
		/// </summary>
		public List<SecChannel> GetReplicationChannels(Guid serverId)
		{
			var replicationChannels = new List<SecChannel>();
			foreach (Guid chId in ChannelsBindings.Keys)
			{
                // A channel replicated to serverId counts only when serverId is not also its
                // recording, reserve or analytics server.
                if (ChannelsBindings[chId].ReplicationServerId == serverId &&
                    ChannelsBindings[chId].ServerId != serverId &&
                    ChannelsBindings[chId].ReservedServerId != serverId &&
					ChannelsBindings[chId].VideoAnalyticsServerId != serverId)
				{
					replicationChannels.Add(channelsConfig.GetChannel(chId));
				}
			}
			return replicationChannels;
		}

		/// <summary>
		/// Получить Id серверов репликации для данного серверной архива
		/// </summary>
		/// <param name="serverId">server Id</param>
		/// <returns>Id серверов для репликации</returns>
		public List<Guid> GetReplicationServerIds(Guid serverId)
		{
			var replicationSrvIds = new List<Guid>();
			foreach (Guid chId in ChannelsBindings.Keys)
			{
                // Uses the same channel filter as GetReplicationChannels. For each matching
                // channel, its non-empty main and reserve server Ids are collected without
                // duplicates.
                if (ChannelsBindings[chId].ReplicationServerId == serverId &&
                    ChannelsBindings[chId].ServerId != serverId &&
                    ChannelsBindings[chId].ReservedServerId != serverId &&
					ChannelsBindings[chId].VideoAnalyticsServerId != serverId)
				{
					if (ChannelsBindings[chId].ServerId != Guid.Empty &&
						!replicationSrvIds.Contains(ChannelsBindings[chId].ServerId))
					{
						replicationSrvIds.Add(ChannelsBindings[chId].ServerId);
					}
					if (ChannelsBindings[chId].ReservedServerId != Guid.Empty &&
						!replicationSrvIds.Contains(ChannelsBindings[chId].ReservedServerId))
					{
						replicationSrvIds.Add(ChannelsBindings[chId].ReservedServerId);
					}
				}
			}
			return replicationSrvIds;
		}

		public ReplicationSheduler GetReplicationSheduler(Guid serverId)
		{
			if (servers != null && servers.ContainsKey(serverId))
			{
				return servers[serverId].ReplicationSheduler;
			}
			return null;
		}

		#endregion //replication Methods


		/// <summary>
		/// get a service that is responsible for recording the given camera
		/// </summary>
		public SecServer GetServerByChannel(Guid channelId)
		{
			// Returns null when the channel has no binding, is bound to no server, or names a
			// server that is no longer registered.
			if (!ChannelsBindings.ContainsKey(channelId))
			{
				return null;
			}
			Guid serverId = ChannelsBindings[channelId].ServerId;
			if (serverId != Guid.Empty && HasServer(serverId))
			{
				return GetServer(serverId);
			}
			return null;
		}
		public SecServer GetReservingServerByChannel(Guid channelId)
		{
			ChannelBindings channelBindings;
			bool assigned = ChannelsBindings.TryGetValue(channelId, out channelBindings);
			if (!assigned)
			{
				return null;
			}
			Guid serverId = channelBindings.ReservedServerId;
			// An empty reserve Id gives null. Otherwise GetServer is used, which also returns null
			// for an unknown Id.
			if (serverId != Guid.Empty)
			{
				return GetServer(serverId);
			}
			return null;
		}

		/// <summary>
		/// Возвращает сервер, выполняющий видеоанализ данной камеры.
		/// </summary>
		public SecServer GetVideoAnalyticsServerByChannel(Guid channelId)
		{
			var assigned = ChannelsBindings.TryGetValue(channelId, out var channelBindings);
			if (!assigned)
				return null;
			Guid serverId = channelBindings.VideoAnalyticsServerId;
			if (serverId == Guid.Empty)
				return null;
			return GetServer(serverId);
		}

		public SecServer GetReplicationServerByChannel(Guid channelId)
		{
			ChannelBindings channelBindings;
			bool assigned = ChannelsBindings.TryGetValue(channelId, out channelBindings);
			// A binding entry that holds null is also treated as unbound here, and the server
			// comes from GetServerOrNull.
			if (assigned && channelBindings != null)
			{
				Guid serverId = channelBindings.ReplicationServerId;
				if (serverId != Guid.Empty)
				{
					return GetServerOrNull(serverId);
				}
			}
			return null;
		}

		/// <summary>
		/// One static logger named by LoggerName is shared by all instances, and both Logger and
		/// CommonConfigLogger return it.
		/// </summary>
		private static IMcLogger commonConfigLogger = LogHost.GetLogger2(LoggerName);

		public static IMcLogger CommonConfigLogger { get { return commonConfigLogger; } }

		public IMcLogger Logger { get { return CommonConfigLogger; } }

		public string GetFormattedLogStr(string info)
		{
			// Log text is passed through unchanged.
			return info;
		}

		public void BindChannelToServer(Guid chId, Guid serverId)
		{
			// Unsupported analytics are disabled only when both the channel and the server are
			// found, but ServerId is assigned either way. The indexer throws if the channel has no
			// binding.
			var ch = ChannelsConfig.GetChannel(chId);
			var server = GetServer(serverId);
			if (ch != null && server != null)
				AnalyticDisabler.DisableUnsupportedAnalytics(ch, this, server);
			ChannelsBindings[chId].ServerId = serverId;
		}
		public void UnbindChannelFromServer(Guid chId)
		{
			// Unbinding stores Guid.Empty, which the lookups above read as no server.
			ChannelsBindings[chId].ServerId = Guid.Empty;
		}
		public void BindChannelToReservedServer(Guid chId, Guid serverId)
		{
			ChannelsBindings[chId].ReservedServerId = serverId;
		}
		public void UnbindChannelFromReservedServer(Guid chId)
		{
			ChannelsBindings[chId].ReservedServerId = Guid.Empty;
		}
		
		public void BindChannelToVideoAnalyticsServer(Guid chId, Guid serverId)
		{
			var cb = ChannelsBindings[chId];
			// When a licence file exists and the current analytics server equals
			// AppConfigProvider.ProviderGuid, the binding is kept. In that case
			// UnbindChannelFromVideoAnalyticsServer does nothing either.
			if (AppEnvironment.LicenceFileExists && cb.VideoAnalyticsServerId == AppConfigProvider.ProviderGuid)
				return;
			cb.VideoAnalyticsServerId = serverId;
		}
		public void UnbindChannelFromVideoAnalyticsServer(Guid chId)
		{
			BindChannelToVideoAnalyticsServer(chId, Guid.Empty);
		}

		public void BindChannelToReplicationServer(Guid chId, Guid serverId)
		{
			ChannelsBindings[chId].ReplicationServerId = serverId;
		}
		public void UnbindChannelFromReplicationServer(Guid chId)
		{
			ChannelsBindings[chId].ReplicationServerId = Guid.Empty;
		}
		public void SavePreviousServerForChannel(Guid chId, Guid serverId)
		{
			// Records the channel's previous server for GetServerPreviousChannels.
			ChannelsBindings[chId].PreviousServerId = serverId;
		}

		/// <exception cref="CommonConfigException"></exception>
		public void CheckConfigIntegrityAndFixIfCan()
		{
			try
			{
				// Detects problems only: a CommonConfigException is logged to the COMMONCONFIG_BUG
				// logger and rethrown unchanged.
				CheckConfigIntegrity();
			}
			catch (CommonConfigException ex)
			{
				LogHost.GetLogger2("COMMONCONFIG_BUG").LogException(ex, "Detected a broken configuration, try to fix.");
				throw;
			}
		}

		/// <exception cref="CommonConfigException"></exception>
		private void CheckConfigIntegrity()
		{
			// Check Channel Bindings

			if (!channelsConfig.IsValid)
			{
				throw new CommonConfigException("Channel configuration incorrect.");
			}
			
			// Channel Ids and binding keys must match one to one. Each direction is checked
			// separately, and the first mismatch throws.
			foreach (Guid chId in channelsConfig.secChannels.Keys)
			{
				if (!ChannelsBindings.ContainsKey(chId))
				{
					throw new CommonConfigException("Incorrect channel associations.");
				}
			}
			
			foreach (Guid chId in ChannelsBindings.Keys)
			{
				if (channelsConfig.GetChannel(chId) == null)
				{
					throw new CommonConfigException("Incorrect channel associations.");
				}
			}


			// checking links between channels and groups

			HashSet<Guid> groupIds = new HashSet<Guid>();
			// Group Ids are gathered in a HashSet, so each forbidden-group reference below is a
			// single set lookup.
			foreach (var group in userGroups)
			{
				groupIds.Add(group.Id);
			}

			foreach (var bindings in ChannelsBindings.Values)
			{
				foreach (var groupId in bindings.GetAllForbiddenArchiveGroups())
				{
					if (!groupIds.Contains(groupId))
					{
						throw new CommonConfigException(string.Format("Forbiddengroupsarchive.The channel is associated with a non-existent group: {0}.", groupId));
					}
				}
				foreach (var groupId in bindings.GetAllForbiddenRealTimeGroups())
				{
					if (!groupIds.Contains(groupId))
					{
						throw new CommonConfigException(string.Format("Forbiddengroupsrt.The channel is associated with a non-existent group: {0}", groupId));
					}
				}
				foreach (var groupId in bindings.GetAllForbiddenConfigureGroups())
				{
					if (!groupIds.Contains(groupId))
					{
						throw new CommonConfigException(string.Format("The channel is associated with a non-existent group: {0}", groupId));
					}
				}
				
				// check links between channel and map
				foreach (var map in bindings.MapSecMaps())
				{
					// Every map a channel is bound to must still be in secMaps.
					if (!secMaps.Contains(map))
					{
						throw new CommonConfigException("The channel is associated with a non-existent card: " + map.Name + ".");
					}
				}
			}
		}

		public SecServer ServerNextFrom(SecServer server)
		{
			// Cycles through the servers, so the one after the last is the first: with A,B,C, C
			// gives A. A server not in the list has index -1 and gives the first server. With no
			// servers, temp[0] throws ArgumentOutOfRangeException.
			List<SecServer> temp = new List<SecServer>(this.Servers);
			int placeId = temp.IndexOf(server);
			return placeId < temp.Count - 1 ? temp[placeId + 1] : temp[0];
		}
		public bool ServerMoveUp(SecServer server)
		{
			try
			{
				// A Dictionary has no insert-at, so reordering works on a list copy and then fills
				// a new dictionary in the new order.
				List<SecServer> list = new List<SecServer>(servers.Values);
				int indexOfServer = list.IndexOf(server);
				if (indexOfServer < 1)
				{
					return true;
				}
				list.RemoveAt(indexOfServer);
				list.Insert(indexOfServer - 1, server);
				Dictionary<Guid, SecServer> newservers = new Dictionary<Guid, SecServer>();
				foreach (SecServer s in list)
				{
					newservers.Add(s.Id, s);
				}
				servers = newservers;
				return true;
			}
			catch (Exception ex)
			{
				LogHost.LogException(ex, "");
				return false;
			}
		}
		public bool ServerMoveDown(SecServer server)
		{
			try
			{
				List<SecServer> list = new List<SecServer>(servers.Values);
				int indexOfServer = list.IndexOf(server);
				// A server that is absent (-1) or already last leaves the order unchanged and
				// returns true.
				if (indexOfServer < 0 || indexOfServer >= list.Count - 1)
				{
					return true;
				}
				list.RemoveAt(indexOfServer);
				list.Insert(indexOfServer + 1, server);
				Dictionary<Guid, SecServer> newservers = new Dictionary<Guid, SecServer>();
				foreach (SecServer s in list)
				{
					newservers.Add(s.Id, s);
				}
				servers = newservers;
				return true;
			}
			catch (Exception ex)
			{
				LogHost.LogException(ex, "");
				return false;
			}
		}

		#region Clone

		/// <summary>
		/// Создает экземпляр копии указанной конфигурации.
		/// </summary>
		/// <returns>Созданная копия</returns>
		public CommonConfig GetDeepCopy()
		{
			return BinarySerializer.DeepClone<CommonConfig>(this);
		}

		#endregion //Snippet Clone

		public bool PlansExist()
		{
			// Only the children of Plans[0] are checked, so plans count as existing only when the
			// first plan has at least one child.
			return Plans != null && Plans.Count > 0 && Plans[0].ChildrenCount > 0;
		}
		public List<Guid> GetAllowedToConfigureServersForUserGroup(Guid groupId)
		{
			// With no deny entry, every server Id is returned. Otherwise every Id missing from the
			// group's deny list is returned.
			if (!_usersGroupToForbiddenServersMap.ContainsKey(groupId))
			{
				return Servers.Select(server => server.Id).ToList();
			}
			List<Guid> forbiddenServers = _usersGroupToForbiddenServersMap[groupId];
			return Servers.Where(server => !forbiddenServers.Contains(server.Id)).Select(server => server.Id).ToList();
		}

		public void ReplaceServerId(Guid oldServerId, Guid serverId)
		{
			// First throws InvalidOperationException when oldServerId is unknown. Groups that
			// forbid the old Id are collected before RemoveServer strips it from every deny list.
			// The server is then re-added under the new Id, and those groups forbid the new Id, so
			// the access rules carry over.
			var server = Servers.First(a => a.Id == oldServerId);

			var forbiddenGroups = new List<Guid>();
			foreach (var ass in _usersGroupToForbiddenServersMap)
			{
				if (ass.Value.Contains(oldServerId))
					forbiddenGroups.Add(ass.Key);
			}
			RemoveServer(server);
			server.Id = serverId;
			AddServer(server);
			foreach(var groupId in forbiddenGroups)
			{
				ForbidServer(groupId, serverId);
			}
		}

		public void RemovePlans(List<Plan> plansToRemove)
		{
			foreach (Plan planToRemove in plansToRemove)
			{
				// Each plan's Parent must be present in Plans, since Find returns null otherwise
				// and the Children access throws NullReferenceException.
				Plans.Find(plan => plan.Id == planToRemove.Parent)
					.Children.Remove(planToRemove.Id);
				Plans.Remove(planToRemove);
			}

			// After the removals, every Children list and Plans itself are replaced by copies.
			foreach (Plan plan in Plans)
			{
				plan.Children = new List<Guid>(plan.Children);
			}

			Plans = new List<Plan>(Plans);
		}
	}
}
