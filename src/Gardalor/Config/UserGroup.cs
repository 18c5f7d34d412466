/*
 * Holds the permission set of one user group and keeps it consistent through construction, preset
 * grants, copying, comparison and deserialization. Most permissions are stored in nullable
 * booleans, so a value missing from stored data can be told apart from an explicit false. Each
 * public property turns null into a fixed default, which is false for most and true for a few.
 * GrantRootPermissions and GrantDefaultPermissions overwrite nearly every field through one
 * private preset, CopyRigthsFromGroup copies through the public properties, and Equals compares
 * the raw fields. After deserialization, OnDeserializedMethod fills missing values, deriving some
 * from canConfigure, and clamps the connection limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Gardalor.Archiving;

namespace Gardalor.Config
{
	/// <summary>
	/// The private fields are what gets serialized; fields marked OptionalField may be absent from
	/// stored data, and OnDeserializedMethod supplies values for them afterwards.
	/// </summary>
	[GardalorSerializable]
	[Serializable]
	public class UserGroup
	{
		/// <summary>
		/// Applies no preset, so a new group has only the permissions whose fields start true, such
		/// as CanCreateViews or CanAccessSearch, until GrantRootPermissions or
		/// GrantDefaultPermissions is called.
		/// </summary>
		public UserGroup()
		{
		}

		#region Поля

		private string name;
		private bool canConfigure;
		private bool canShutdown;
		private bool canChangeChannelMode;
		private bool canManageRec;
		private bool canAccessExpertMode;
		/// <summary>
		/// A nullable flag holds null only when it was never set; its property maps null to that
		/// property's own default, so null and false can read the same through a property yet
		/// differ in Equals.
		/// </summary>
		private bool? canPTZ = false;
		private bool? _canReceiveSound = false;
		private bool? _canTransmitSound = false;
		private bool? _canAccessNewCamera = false;
		private bool? _canAccessReports = false;
		private bool? _canGetTranscodedVideoFromMobileServer = false;
		private bool? _canAccessEditingAnalystPluginsInClient = false;

		/// <summary>
		/// Each constructed group gets a fresh identifier; an empty one found after deserialization
		/// is replaced in OnDeserializedMethod.
		/// </summary>
		[OptionalField]
		private Guid id = Guid.NewGuid();

		[OptionalField]
		private bool? _isOnePermission;

		[OptionalField]
		private string _comment;

		/// <summary>
		/// Holds the CanConfigure value saved when IsAllForbidden was last set to true, so that
		/// setting it to false can restore it.
		/// </summary>
		[OptionalField]
		private bool _prevCanConfigure;

		/// <summary>
		/// Stored as a prohibition: null reads as not allowed through CanConfigureWorkplace, and a
		/// null left after deserialization is derived from canConfigure.
		/// </summary>
		[OptionalField]
		private bool? _forbiddenConfigureWorkplace;

		[OptionalField]
		private bool? _canReceiveMainStream;

		[OptionalField]
		private bool? _isAllForbidden;

		[OptionalField]
		private bool _canBrowsingVideowall;

		[OptionalField]
		private bool _messengerCanReceiveMessages;

		[Obsolete("Заменено на _canReceiveMobilePushOrNull")]
		[OptionalField]
		private bool _canReceiveMobilePush;

		[OptionalField]
		private bool? _canReceiveMobilePushOrNull;

		[OptionalField]
		private bool _messengerCanSendMessages;

		[OptionalField]
		private bool _canConfigureVideowall;

		[OptionalField]
		private bool? _canAccessPlans;

		[Obsolete("Устарело с выхода версии 2.4, вместо этого есть просто доступные профили")]
		[OptionalField]
		private bool _isSecMapsBindingGroupEnabled;

		[OptionalField]
		private EventRootTypes _forbiddenEventTypesInUnifiedLog;

		[OptionalField]
		private bool? _canChangePassword;

		[OptionalField]
		private bool _canDelayedClientReload;

		[OptionalField]
		private bool _canRemoveBlurring;

		/// <summary>
		/// Holds the PTZ priority as a raw int; PtzPriority casts it, so null reads as the enum
		/// value 0.
		/// </summary>
		[OptionalField]
		private int? _ptzPriorityLevelOrNull;

		[OptionalField]
		private bool? _canAccessArchiveEpisodes;

		[OptionalField]
		private ArchiveEpisodesAccessLevel? _archiveEpisodesAccessLevel;

		[OptionalField]
		private bool? _canConfigureCameras;

		[OptionalField]
		private bool? _canAddCameras;

		[OptionalField]
		private bool? _canModifyCameras;

		[OptionalField]
		private bool? _fullConfigAccess;

		[OptionalField]
		private bool? _canConfigureServers;

		/// <summary>
		/// Stored inverted so that its default false means channels may be removed;
		/// CanRemoveChannels negates it in both directions.
		/// </summary>
		[OptionalField]
		private bool _removeChannelsForbidden;

		/// <summary>
		/// While null after deserialization, it makes OnDeserializedMethod check the grid-type list
		/// once and then set this flag to true.
		/// </summary>
		[OptionalField]
		private bool? _areAllowedGridTypesUpdated;

		[OptionalField]
		private bool _isLimitOfClientConnectionsForUserEnabled;

		[OptionalField]
		private bool? _canAccessVideoViaWeb = false;

		[OptionalField]
		private bool? _canAccessVideoViaSmartTV = false;

		[OptionalField]
		private bool? _canExportVideoToAvi = false;

		[OptionalField]
		private bool? _canUseArchiveExport = false;

		[OptionalField]
		private bool? _canCreateViews = true;

		[OptionalField]
		private bool? _canAccessUnifiedLog = true;

		[OptionalField]
		private bool? _canAccessArchiveMarks = true;

		[OptionalField]
		private bool? _canAccessSearch = true;

		[OptionalField]
		private bool? _canAccessToAllUsersInUnifiedLog = true;

		[OptionalField]
		private bool? _canRunUserScenarios = true;

		[OptionalField]
		private bool? _canWorkWithCell = true;

		[OptionalField]
		private bool? _canAcceptAlarmWithoutConfirmation = true;

		[OptionalField]
		private bool? _canEditParkingZoneCount = true;

		[OptionalField]
		private bool? _canUseDatabase = true;

		[OptionalField]
		private bool? _canAccessGis = true;

		/// <summary>
		/// Kept at MinLimitOfClientConnectionsPerUser or above: the setter rejects smaller values
		/// and deserialization clamps them.
		/// </summary>
		[OptionalField]
		private int _limitOfClientConnectionsPerUser = 1;

		#endregion

		/// <summary>
		/// Устарело с выхода версии 2.4, вместо этого есть просто доступные профили 
		/// </summary>
		[Obsolete("Устарело с выхода версии 2.4, вместо этого есть просто доступные профили")]
		public bool IsSecMapsBindingGroupEnabled { get { return _isSecMapsBindingGroupEnabled; } }

		#region 2.0.1.1

		/// <summary>
		/// These three lists are handed out by reference through their properties, so a caller that
		/// changes a returned list changes this group; a setter may also store null, which Equals
		/// treats as different from an empty list.
		/// </summary>
		[OptionalField]
		private List<GridTypes> _allowedGridTypes = new List<GridTypes>();

		[OptionalField]
		private List<Guid> _forbiddenAnalitics = new List<Guid>();

		[OptionalField]
		private List<Guid> _forbiddenPlans = new List<Guid>();

		public List<GridTypes> GridTypesAllowed
		{
			get { return _allowedGridTypes; }
			set { _allowedGridTypes = value; }
		}

		public List<Guid> ForbiddenAnaliticModules
		{
			get { return _forbiddenAnalitics; }
			set { _forbiddenAnalitics = value; }
		}

		public List<Guid> ForbiddenPlans
		{
			get { return _forbiddenPlans;}
			set { _forbiddenPlans = value; }
		}

		#endregion

		#region Свойства

		/// <summary>
		/// Settable to any value, including Guid.Empty; only deserialization replaces an empty id.
		/// </summary>
		public Guid Id
		{
			get { return id; }
			set { id = value; }
		}

		public bool IsOnePermission
		{
			// Null reads as false; OnDeserializedMethod stores an explicit false when the value is
			// missing.
			get { return _isOnePermission.GetValueOrDefault(); }
			set { _isOnePermission = value; }
		}

		public string Comment
		{
			get { return _comment; }
			set { _comment = value; }
		}

		public bool FullConfigAccess
		{
			get { return _fullConfigAccess.GetValueOrDefault(); }
			set { _fullConfigAccess = value; }
		}

		public bool CanConfigureChannels
		{
			get { return _canConfigureCameras.GetValueOrDefault(); }
			set { _canConfigureCameras = value; }
		}

		public bool CanAddCameras
		{
			get { return _canAddCameras.GetValueOrDefault(); }
			set { _canAddCameras = value; }
		}

		public bool CanModifyCameras
		{
			get { return _canModifyCameras.GetValueOrDefault(); }
			set { _canModifyCameras = value; }
		}

		public bool CanRemoveChannels
		{
			get { return !_removeChannelsForbidden; }
			set { _removeChannelsForbidden = !value; }
		}

		public bool CanConfigureServers
		{
			get { return _canConfigureServers.GetValueOrDefault(); }
			set { _canConfigureServers = value; }
		}

		public bool IsLimitOfClientConnectionsPerUserEnabled
		{
			get { return _isLimitOfClientConnectionsForUserEnabled; }
			set { _isLimitOfClientConnectionsForUserEnabled = value; }
		}

		public int LimitOfClientConnectionsPerUser
		{
			get { return _limitOfClientConnectionsPerUser; }
			set
			{
				// Values below 1, such as 0 or -5, throw and leave the stored limit unchanged.
				if (value < MinLimitOfClientConnectionsPerUser)
					throw new ArgumentOutOfRangeException("LimitOfClientConnectionsPerUser", "Value should be 1 or greater");
				_limitOfClientConnectionsPerUser = value;
			}
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public bool CanConfigure
		{
			get { return canConfigure; }
			set { canConfigure = value; }
		}

		public bool CanConfigureWorkplace
		{
			// Only an explicit false in the prohibition field grants the right; both null and true
			// read as false.
			get { return _forbiddenConfigureWorkplace.HasValue && !_forbiddenConfigureWorkplace.Value; }
			set { _forbiddenConfigureWorkplace = !value; }
		}

		public bool CanShutdown
		{
			get { return canShutdown; }
			set { canShutdown = value; }
		}

		public bool CanChangeChannelMode
		{
			get { return canChangeChannelMode; }
			set { canChangeChannelMode = value; }
		}

		public bool CanManageRec
		{
			get { return canManageRec; }
			set { canManageRec = value; }
		}

		public bool CanAccessExpertMode
		{
			get { return canAccessExpertMode; }
			set { canAccessExpertMode = value; }
		}

		public bool CanPTZ
		{
			get { return canPTZ.GetValueOrDefault(); }
			set { canPTZ = value; }
		}

		public PtzPriorityLevel PtzPriority
		{
			// With null stored, the getter returns (PtzPriorityLevel)0; the setter always stores a
			// value, so the field is non-null after any assignment.
			get { return (PtzPriorityLevel)_ptzPriorityLevelOrNull.GetValueOrDefault(); }
			set { _ptzPriorityLevelOrNull = (int)value; }
		}

		public bool CanReceiveSound
		{
			get { return _canReceiveSound.GetValueOrDefault(); }
			set { _canReceiveSound = value; }
		}

		public bool CanTransmitSound
		{
			get { return _canTransmitSound.GetValueOrDefault(); }
			set { _canTransmitSound = value; }
		}

		public bool CanAccessArchiveEpisodes
		{
			get { return _canAccessArchiveEpisodes.GetValueOrDefault(); }
			set { _canAccessArchiveEpisodes = value; }
		}

		/// <summary>
		/// Null reads as the enum's zero value.
		/// </summary>
		public ArchiveEpisodesAccessLevel ArchiveEpisodesAccessLevel
		{
			get { return _archiveEpisodesAccessLevel.GetValueOrDefault(); }
			set { _archiveEpisodesAccessLevel = value; }
		}

		public bool CanAccessNewCamera
		{
			get { return _canAccessNewCamera.GetValueOrDefault(); }
			set { _canAccessNewCamera = value; }
		}

		public bool CanAccessReports
		{
			get { return _canAccessReports.GetValueOrDefault(); }
			set { _canAccessReports = value; }
		}

		public bool CanGetTranscodedVideoFromMobileServer
		{
			// Unlike most flags here, null reads as true.
			get { return _canGetTranscodedVideoFromMobileServer.GetValueOrDefault(true); }
			set { _canGetTranscodedVideoFromMobileServer = value; }
		}

		public bool CanAccessEditingAnalystPluginsInClient
		{
			get { return _canAccessEditingAnalystPluginsInClient.GetValueOrDefault(); }
			set { _canAccessEditingAnalystPluginsInClient = value; }
		}

		public bool CanAccessVideoViaWeb
		{
			get { return _canAccessVideoViaWeb.GetValueOrDefault(); }
			set { _canAccessVideoViaWeb = value; }
		}

		public bool CanAccessVideoViaSmartTV
		{
			get { return _canAccessVideoViaSmartTV.GetValueOrDefault(); }
			set { _canAccessVideoViaSmartTV = value; }
		}

		public bool CanExportVideoToAvi
		{
			get { return _canExportVideoToAvi.GetValueOrDefault(); }
			set { _canExportVideoToAvi = value; }
		}

		public bool CanUseArchiveExport
		{
			get { return _canUseArchiveExport.GetValueOrDefault(); }
			set { _canUseArchiveExport = value; }
		}

		public bool CanReceiveMainStream
		{
			get { return _canReceiveMainStream.GetValueOrDefault(); }
			set { _canReceiveMainStream = value; }
		}

		public bool IsAllForbidden
		{
			get
			{
				if (!_isAllForbidden.HasValue)
					return false;
				return _isAllForbidden.Value;
			}
			set
			{
				// Setting true saves the current CanConfigure and clears it; setting false
				// restores whatever the most recent true saved. Example: CanConfigure true, set
				// true gives CanConfigure false with true saved, then set false gives CanConfigure
				// true again. No other permission is touched.
				_isAllForbidden = value;
				if (_isAllForbidden.Value)
				{
					_prevCanConfigure = CanConfigure;
					CanConfigure = false;
					return;
				}
				CanConfigure = _prevCanConfigure;
			}
		}

		public bool CanAccessUnifiedLog
		{
			get { return _canAccessUnifiedLog.GetValueOrDefault(); }
			set { _canAccessUnifiedLog = value; }
		}

		public bool CanAccessArchiveMarks
		{
			get { return _canAccessArchiveMarks.GetValueOrDefault(); }
			set { _canAccessArchiveMarks = value; }
		}

		public bool CanAccessSearch
		{
			get { return _canAccessSearch.GetValueOrDefault(); }
			set { _canAccessSearch = value; }
		}

		public bool CanAccessToAllUsersInUnifiedLog
		{
			get { return _canAccessToAllUsersInUnifiedLog.GetValueOrDefault(); }
			set { _canAccessToAllUsersInUnifiedLog = value; }
		}

		public bool CanReceiveMobilePush
		{
			// Reads the nullable field, where null means true.
			get { return _canReceiveMobilePushOrNull.GetValueOrDefault(true); }
			set { _canReceiveMobilePushOrNull = value; }
		}

		public bool MessengerCanSendMessages
		{
			get { return _messengerCanSendMessages; }
			set { _messengerCanSendMessages = value; }
		}

		public bool MessengerCanReceiveMessages
		{
			get { return _messengerCanReceiveMessages; }
			set { _messengerCanReceiveMessages = value; }
		}

		public bool CanCreateViews
		{
			get { return _canCreateViews.GetValueOrDefault(); }
			set { _canCreateViews = value; }
		}

		public bool CanConfigureVideowall
		{
			get { return _canConfigureVideowall; }
			set { _canConfigureVideowall = value; }
		}

		public bool CanBrowsingVideowall
		{
			get { return _canBrowsingVideowall; }
			set { _canBrowsingVideowall = value; }
		}

		public bool CanAccessPlans
		{
			get { return _canAccessPlans.GetValueOrDefault(); }
			set { _canAccessPlans = value; }
		}

		public EventRootTypes ForbiddenEventTypesInUnifiedLog
		{
			get { return _forbiddenEventTypesInUnifiedLog; }
			set { _forbiddenEventTypesInUnifiedLog = value; }
		}

		public bool CanChangePassword
		{
			get { return _canChangePassword.GetValueOrDefault(); }
			set { _canChangePassword = value; }
		}

		public bool CanDelayedClientReload
		{
			get { return _canDelayedClientReload; }
			set { _canDelayedClientReload = value; }
		}

		public bool CanRemoveBlurring
		{
			get { return _canRemoveBlurring; }
			set { _canRemoveBlurring = value; }
		}

		public bool CanRunUserScenarios
		{
			// This getter and the five after it, CanRunUserScenarios through CanAccessGis, all
			// read null as true, which matches their field initializers.
			get { return _canRunUserScenarios.GetValueOrDefault(true); }
			set { _canRunUserScenarios = value; }
		}

		public bool CanWorkWithCell
		{
			// OnDeserializedMethod leaves this field and the database, parking zone, alarm and GIS
			// flags alone, so a null from stored data is resolved only by these getters' true
			// default.
			get { return _canWorkWithCell.GetValueOrDefault(true); }
			set { _canWorkWithCell = value; }
		}

		public bool CanUseDatabase
		{
			get { return _canUseDatabase.GetValueOrDefault(true); }
			set { _canUseDatabase = value; }
		}

		public bool CanEditParkingZoneCount
		{
			get { return _canEditParkingZoneCount.GetValueOrDefault(true); }
			set { _canEditParkingZoneCount = value; }
		}

		public bool CanAcceptAlarmWithoutConfirmation
		{
			get { return _canAcceptAlarmWithoutConfirmation.GetValueOrDefault(true); }
			set { _canAcceptAlarmWithoutConfirmation = value; }
		}

		public bool CanAccessGis
		{
			get { return _canAccessGis.GetValueOrDefault(true); }
			set { _canAccessGis = value; }
		}

		/// <summary>
		/// The three roles split every group exactly once: canConfigure false makes an operator;
		/// otherwise FullConfigAccess picks admin or junior admin, and a null _fullConfigAccess
		/// counts as junior admin.
		/// </summary>
		public bool IsAdmin
		{
			get { return canConfigure && FullConfigAccess; }
		}

		public bool IsJuniorAdmin
		{
			get { return canConfigure && !FullConfigAccess; }
		}

		public bool IsOperator
		{
			get { return !canConfigure; }
		}

		#endregion

		#region Алгоритмы

		/// <summary>
		/// Выдать группе все права и шаблон раскладок включить
		/// </summary>
		/// <param name="isAdmin"> является ли группа группой администраторов </param>
		private void GrantPermissions(bool isAdmin = false)
		{
			// Overwrites the permission set in place. Name, Comment, Id, CanRemoveChannels, the
			// connection limit and the flags for cell work, database, parking zone count, alarm
			// acceptance and GIS keep their current values.
			canConfigure = true;
			_canConfigureServers = true;
			_canConfigureCameras = true;
			_canAddCameras = true;
			_canModifyCameras = true;
			_fullConfigAccess = true;
			canShutdown = true;
			canChangeChannelMode = true;
			canManageRec = true;
			canAccessExpertMode = true;
			canPTZ = true;
			_canReceiveSound = true;
			_canUseArchiveExport = true;
			_canTransmitSound = true;
			_canAccessNewCamera = true;
			_canGetTranscodedVideoFromMobileServer = true;
			_canAccessEditingAnalystPluginsInClient = true;
			_canAccessVideoViaWeb = true;
			_canAccessVideoViaSmartTV = true;
			_canExportVideoToAvi = true;
			_canReceiveMainStream = true;
			_canAccessUnifiedLog = true;
			_canAccessToAllUsersInUnifiedLog = true;
			// Set on the field rather than through IsAllForbidden, so canConfigure stays true
			// instead of being restored from _prevCanConfigure.
			_isAllForbidden = false;
			_canReceiveMobilePushOrNull = true;
			_forbiddenConfigureWorkplace = false;
			// Only the root preset (isAdmin true) gets messaging, videowall, password change and
			// archive episodes at the full level; the default preset sets those flags false with
			// episodes at ReadOnlySelf.
			_messengerCanSendMessages = isAdmin;
			_messengerCanReceiveMessages = isAdmin;
			_canConfigureVideowall = isAdmin;
			_canBrowsingVideowall = isAdmin;

			_forbiddenEventTypesInUnifiedLog = EventRootTypes.None;
			_isOnePermission = true;
			_canAccessReports = true;
			_canAccessArchiveMarks = true;
			_canAccessSearch = true;
			_canAccessPlans = true;
			_canChangePassword = isAdmin;
			_canDelayedClientReload = false;
			_canRunUserScenarios = true;
			_canRemoveBlurring = true;
			_canCreateViews = true;
			_areAllowedGridTypesUpdated = true;
			_ptzPriorityLevelOrNull = 0;

			_canAccessArchiveEpisodes = isAdmin;
			_archiveEpisodesAccessLevel = isAdmin ? ArchiveEpisodesAccessLevel.ReadAndWriteAndDeleteAllUsers : ArchiveEpisodesAccessLevel.ReadOnlySelf;

			// The forbidden lists are replaced with new empty lists, so any earlier prohibitions
			// are dropped.
			_allowedGridTypes = GridTypesHelper.SortedGridTypes;
			_forbiddenAnalitics = new List<Guid>();
			_forbiddenPlans = new List<Guid>();
		}
		
		/// <summary>
		/// Shared by the limit setter and OnDeserializedMethod.
		/// </summary>
		private const int MinLimitOfClientConnectionsPerUser = 1;
		
		/// <summary>
		/// Добавляет все возможные разрешения для группы
		/// </summary>
		public void GrantRootPermissions()
		{
			// Root preset: the same grants as the default preset, plus the admin-only rights.
			GrantPermissions(true);
		}

		/// <summary>
		/// Выдает только дефолтные настройки безопасности
		/// </summary>
		public void GrantDefaultPermissions()
		{
			// Same preset with isAdmin false; see GrantPermissions for the rights that differ.
			GrantPermissions();
		}

		/// <summary>
		/// Копирует разрешения из группы, переданной в аргументе, в текущую группу
		/// </summary>
		/// <param name="other"> Группа, из которой будет произведено копирование разрешений</param>
		public void CopyRigthsFromGroup(UserGroup other)
		{
			// The list is assigned by reference, so afterwards both groups share one grid-type
			// list and a change through either is seen by both.
			GridTypesAllowed = other.GridTypesAllowed;
			// Copying goes through the properties, so null fields in other arrive here as getter
			// defaults; for example, a null _canReceiveMobilePushOrNull in other is stored here as
			// true.
			IsOnePermission = other.IsOnePermission;
			Comment = other.Comment;
			// Name and Comment are copied too, while Id, IsAllForbidden, CanRemoveChannels and the
			// forbidden analytics and plans lists are left as they were.
			Name = other.Name;
			CanConfigure = other.CanConfigure;
			// A null prohibition in other reads as false here and is stored as
			// _forbiddenConfigureWorkplace true.
			CanConfigureWorkplace = other.CanConfigureWorkplace;
			CanShutdown = other.CanShutdown;
			CanChangeChannelMode = other.CanChangeChannelMode;
			CanManageRec = other.CanManageRec;
			CanAccessExpertMode = other.CanAccessExpertMode;
			CanPTZ = other.CanPTZ;
			CanReceiveSound = other.CanReceiveSound;
			CanTransmitSound = other.CanTransmitSound;
			CanAccessNewCamera = other.CanAccessNewCamera;
			CanAccessReports = other.CanAccessReports;
			CanGetTranscodedVideoFromMobileServer = other.CanGetTranscodedVideoFromMobileServer;
			CanAccessEditingAnalystPluginsInClient = other.CanAccessEditingAnalystPluginsInClient;
			CanExportVideoToAvi = other.CanExportVideoToAvi;
			CanAccessVideoViaWeb = other.CanAccessVideoViaWeb;
			CanAccessVideoViaSmartTV = other.CanAccessVideoViaSmartTV;
			CanUseArchiveExport = other.CanUseArchiveExport;
			CanReceiveMainStream = other.CanReceiveMainStream;
			CanAccessSearch = other.CanAccessSearch;
			CanAccessUnifiedLog = other.CanAccessUnifiedLog;
			CanAccessArchiveMarks = other.CanAccessArchiveMarks;
			CanAccessToAllUsersInUnifiedLog = other.CanAccessToAllUsersInUnifiedLog;
			CanReceiveMobilePush = other.CanReceiveMobilePush;
			MessengerCanSendMessages = other.MessengerCanSendMessages;
			MessengerCanReceiveMessages = other.MessengerCanReceiveMessages;
			CanCreateViews = other.CanCreateViews;
			CanConfigureVideowall = other.CanConfigureVideowall;
			CanBrowsingVideowall = other.CanBrowsingVideowall;
			CanAccessPlans = other.CanAccessPlans;
			ForbiddenEventTypesInUnifiedLog = other.ForbiddenEventTypesInUnifiedLog;
			CanChangePassword = other.CanChangePassword;
			CanDelayedClientReload = other.CanDelayedClientReload;
			CanRemoveBlurring = other.CanRemoveBlurring;
			CanRunUserScenarios = other.CanRunUserScenarios;
			CanWorkWithCell = other.CanWorkWithCell;
			CanUseDatabase = other.CanUseDatabase;
			CanEditParkingZoneCount = other.CanEditParkingZoneCount;
			CanAcceptAlarmWithoutConfirmation = other.CanAcceptAlarmWithoutConfirmation;
			CanAccessGis = other.CanAccessGis;
			FullConfigAccess = other.FullConfigAccess;
			PtzPriority = other.PtzPriority;
			// The copy counts as having the updated grid-type list whatever the source's flag
			// holds.
			_areAllowedGridTypesUpdated = true;
			IsLimitOfClientConnectionsPerUserEnabled = other.IsLimitOfClientConnectionsPerUserEnabled;
			// Every shown path keeps the source limit at 1 or above (the initializer, the setter,
			// the deserialization clamp), so this assignment passes the range check.
			LimitOfClientConnectionsPerUser = other.LimitOfClientConnectionsPerUser;

			CanAccessArchiveEpisodes = other.CanAccessArchiveEpisodes;
			ArchiveEpisodesAccessLevel = other.ArchiveEpisodesAccessLevel;
		}
		
		public override string ToString()
		{
			// Returns the raw name, which is null until Name is set.
			return name;
		}

		/// <summary>
		/// Разрешить аналитику для группы пользователей
		/// </summary>
		public void AllowAnalitic(Guid analiticId)
		{
			// Removes one occurrence of the id; an id that is not in the list is ignored.
			if (ForbiddenAnaliticModules.Contains(analiticId))
				ForbiddenAnaliticModules.Remove(analiticId);
		}

		/// <summary>
		/// Разрешить PlanId для группы пользователя
		/// </summary>
		public void AllowPlan(Guid planId)
		{
			if (ForbiddenPlans.Contains(planId))
				ForbiddenPlans.Remove(planId);
		}

		/// <summary>
		/// Запретить PlanId для группы пользователя
		/// </summary>
		public void ForbidPlan(Guid planId)
		{
			// Duplicates and Guid.Empty are skipped, so this method never adds the same plan
			// twice.
			if (ForbiddenPlans.Contains(planId) || planId == Guid.Empty)
				return;
			ForbiddenPlans.Add(planId);
		}

		public override bool Equals(object obj)
		{
			// object.Equals checks reference identity here, so the same instance returns true at
			// once.
			if (base.Equals(obj))
				return true;
			var other = obj as UserGroup;
			if (other != null)
			{
				// Lists are compared by count plus containment, ignoring order; for example, [A,
				// A, B] and [A, B, B] compare equal.
				if (_allowedGridTypes == null && other._allowedGridTypes != null)
					return false;
				if (_allowedGridTypes != null && other._allowedGridTypes == null)
					return false;
				if (_allowedGridTypes != null && other._allowedGridTypes != null)
				{
					if (_allowedGridTypes.Count != other._allowedGridTypes.Count)
						return false;
					if (_allowedGridTypes.Any(allowedGridType => !other._allowedGridTypes.Contains(allowedGridType)))
						return false;
				}
				// The scalar checks compare raw nullable fields, so null and false differ even
				// where the properties read alike; Id and Comment are not compared, so two groups
				// with different ids can be equal.
				if (name != other.name)
					return false;
				if (_canAccessPlans != other._canAccessPlans)
					return false;
				if (_canChangePassword != other._canChangePassword)
					return false;
				if (_canDelayedClientReload != other._canDelayedClientReload)
					return false;
				if (_canRunUserScenarios != other._canRunUserScenarios)
					return false;
				if (_canAccessArchiveMarks != other._canAccessArchiveMarks)
					return false;
				if (_canAccessSearch != other._canAccessSearch)
					return false;
				if (canConfigure != other.canConfigure)
					return false;
				if (canManageRec != other.canManageRec)
					return false;
				if (canShutdown != other.canShutdown)
					return false;
				if (canAccessExpertMode != other.canAccessExpertMode)
					return false;
				if (canChangeChannelMode != other.canChangeChannelMode)
					return false;
				if (canPTZ != other.canPTZ)
					return false;
				if (_ptzPriorityLevelOrNull != other._ptzPriorityLevelOrNull)
					return false;
				if (_canReceiveSound != other._canReceiveSound)
					return false;
				if (_canUseArchiveExport != other._canUseArchiveExport)
					return false;
				if (_canCreateViews != other._canCreateViews)
					return false;
				if (_canTransmitSound != other._canTransmitSound)
					return false;
				if (_canAccessNewCamera != other._canAccessNewCamera)
					return false;
				if (_canGetTranscodedVideoFromMobileServer != other._canGetTranscodedVideoFromMobileServer)
					return false;
				if (_canAccessVideoViaWeb != other._canAccessVideoViaWeb)
					return false;
				if (_canAccessVideoViaSmartTV != other._canAccessVideoViaSmartTV)
					return false;
				if (_canExportVideoToAvi != other._canExportVideoToAvi)
					return false;
				if (_canReceiveMainStream != other._canReceiveMainStream)
					return false;
				if (_isAllForbidden != other._isAllForbidden)
					return false;
				if (_canAccessUnifiedLog != other._canAccessUnifiedLog)
					return false;
				if (_canAccessToAllUsersInUnifiedLog != other._canAccessToAllUsersInUnifiedLog)
					return false;
				if (_canReceiveMobilePushOrNull != other._canReceiveMobilePushOrNull)
					return false;
				if (_messengerCanSendMessages != other._messengerCanSendMessages)
					return false;
				if (_messengerCanReceiveMessages != other._messengerCanReceiveMessages)
					return false;
				if (_forbiddenConfigureWorkplace != other._forbiddenConfigureWorkplace)
					return false;
				if (_forbiddenEventTypesInUnifiedLog != other._forbiddenEventTypesInUnifiedLog)
					return false;
				if (_canAccessReports != other._canAccessReports)
					return false;
				if (_canConfigureCameras != other._canConfigureCameras)
					return false;
				if (_canConfigureServers != other._canConfigureServers)
					return false;
				if (_canAddCameras != other._canAddCameras)
					return false;
				if (_canModifyCameras != other._canModifyCameras)
					return false;
				if (_fullConfigAccess != other._fullConfigAccess)
					return false;

				if (_forbiddenAnalitics == null && other._forbiddenAnalitics != null)
					return false;
				if (_forbiddenAnalitics != null && other._forbiddenAnalitics == null)
					return false;
				if (_forbiddenAnalitics != null && other._forbiddenAnalitics != null)
				{
					if (_forbiddenAnalitics.Count != other._forbiddenAnalitics.Count)
						return false;
					if (_forbiddenAnalitics.Any(forbiddenAnalitic => !other._forbiddenAnalitics.Contains(forbiddenAnalitic)))
						return false;
				}
				if (_forbiddenPlans == null && other._forbiddenPlans != null)
					return false;
				if (_forbiddenPlans != null && other._forbiddenPlans == null)
					return false;
				if (_forbiddenPlans != null && other._forbiddenPlans != null)
				{
					if (_forbiddenPlans.Count != other._forbiddenPlans.Count)
						return false;
					if (_forbiddenPlans.Any(forbiddenPlan => !other._forbiddenPlans.Contains(forbiddenPlan)))
						return false;
					if (_areAllowedGridTypesUpdated != other._areAllowedGridTypesUpdated)
						return false;
				}

				if (IsLimitOfClientConnectionsPerUserEnabled != other.IsLimitOfClientConnectionsPerUserEnabled
				    || LimitOfClientConnectionsPerUser != other.LimitOfClientConnectionsPerUser)
				{
					return false;
				}

				// This pair goes through properties, so a null episode flag compares equal to
				// false.
				if (CanAccessArchiveEpisodes != other.CanAccessArchiveEpisodes || ArchiveEpisodesAccessLevel != other.ArchiveEpisodesAccessLevel)
					return false;
			}
			else
			{
				// Null and any object that is not a UserGroup are never equal to this group.
				return false;
			}

			return true;
		}
		#endregion

		#region Инициализация значений по умолчанию при десериализации
		/// <summary>
		/// Runs after the fields are restored and fills values left null. The order of the steps
		/// matters, because later defaults read fields that earlier steps fill.
		/// </summary>
		[OnDeserialized]
		private void OnDeserializedMethod(StreamingContext context)
		{
			// если Guid Empty, заменить его на уникальный
			if (id == Guid.Empty)
				id = Guid.NewGuid();
			// установить разрешение использовать управление активной камерой
			if (!canPTZ.HasValue)
				canPTZ = true;
			// A missing PTZ priority becomes 0, the same value the PtzPriority getter reports for
			// null.
			if (!_ptzPriorityLevelOrNull.HasValue)
				_ptzPriorityLevelOrNull = 0;
			// установить, что возможно все типы раскладок
			if (_allowedGridTypes == null)
				_allowedGridTypes = GridTypesHelper.SortedGridTypes;
			// установить список запрещенных аналиков, как пустой
			if (_forbiddenAnalitics == null)
				_forbiddenAnalitics = new List<Guid>();
			// установить список запрещенных планов, как пустой
			if (_forbiddenPlans == null)
				_forbiddenPlans = new List<Guid>();
			// Most flags missing here become true, while their getters would read null as false,
			// so loaded groups get these rights and newly constructed groups have only what their
			// initializers give.
			if (!_canAccessPlans.HasValue)
				_canAccessPlans = true;
			if (!_canChangePassword.HasValue)
				_canChangePassword = false;
			if (!_canAccessReports.HasValue)
				_canAccessReports = true;
			if (!_canReceiveSound.HasValue)
				_canReceiveSound = true;
			if (!_canAccessArchiveMarks.HasValue)
				_canAccessArchiveMarks = true;
			if (!_canUseArchiveExport.HasValue)
				_canUseArchiveExport = true;
			if (!_canCreateViews.HasValue)
				_canCreateViews = true;

			if (!_canAccessSearch.HasValue)
				_canAccessSearch = true;
			if (!_isOnePermission.HasValue)
				_isOnePermission = false;

			if (!_canTransmitSound.HasValue)
				_canTransmitSound = true;
			if (!_canAccessNewCamera.HasValue)
				_canAccessNewCamera = true;
			if (!_canGetTranscodedVideoFromMobileServer.HasValue)
				_canGetTranscodedVideoFromMobileServer = true;
			if (!_canAccessEditingAnalystPluginsInClient.HasValue)
				_canAccessEditingAnalystPluginsInClient = true;
			if (!_canAccessVideoViaWeb.HasValue)
				_canAccessVideoViaWeb = true;
			if (!_canAccessVideoViaSmartTV.HasValue)
				_canAccessVideoViaSmartTV = true;
			if (!_canExportVideoToAvi.HasValue)
				_canExportVideoToAvi = true;
			if (!_canReceiveMainStream.HasValue)
				_canReceiveMainStream = true;
			if (!_canAccessUnifiedLog.HasValue)
				_canAccessUnifiedLog = true;
			if (!_canAccessToAllUsersInUnifiedLog.HasValue)
				_canAccessToAllUsersInUnifiedLog = true;
			if (!_canReceiveMobilePushOrNull.HasValue)
				_canReceiveMobilePushOrNull = true;

			// These six defaults follow canConfigure. Example: canConfigure true gives
			// _forbiddenConfigureWorkplace false and the five configuration flags true, while
			// canConfigure false gives the opposite.
			if (!_forbiddenConfigureWorkplace.HasValue)
				_forbiddenConfigureWorkplace = !canConfigure;
			if (!_fullConfigAccess.HasValue)
				_fullConfigAccess = canConfigure;
			if (!_canConfigureCameras.HasValue)
				_canConfigureCameras = canConfigure;
			if (!_canAddCameras.HasValue)
				_canAddCameras = canConfigure;
			if (!_canModifyCameras.HasValue)
				_canModifyCameras = canConfigure;
			if (!_canConfigureServers.HasValue)
				_canConfigureServers = canConfigure;
			if (!_canRunUserScenarios.HasValue)
				_canRunUserScenarios = true;
			// _allowedGridTypes is non-null here because it was filled above; a list of exactly 27
			// entries is replaced with GridTypesHelper.SortedGridTypes, and the flag becomes true
			// so the check does not repeat for this object.
			if (!_areAllowedGridTypesUpdated.HasValue)
			{
				_areAllowedGridTypesUpdated = true;
				if (_allowedGridTypes.Count == 27)
					_allowedGridTypes = GridTypesHelper.SortedGridTypes;
			}

			// A stored limit of 0 or below becomes 1, written directly to the field so the
			// throwing setter is not used.
			if (_limitOfClientConnectionsPerUser < MinLimitOfClientConnectionsPerUser)
				_limitOfClientConnectionsPerUser = MinLimitOfClientConnectionsPerUser;

			// Older data had no episode flag, so only groups that are admins by IsAdmin's rule get
			// full access. Every other group gets no access (the flag off, lowest level). FullConfigAccess is already filled in
			// above, so this must stay after the canConfigure defaults.
			if (!_canAccessArchiveEpisodes.HasValue)
			{
				// Example: canConfigure true with _fullConfigAccess filled as true gives the flag
				// true and ReadAndWriteAndDeleteAllUsers; canConfigure false gives false and
				// ReadOnlySelf.
				var access = canConfigure && FullConfigAccess;
				_canAccessArchiveEpisodes = access;
				_archiveEpisodesAccessLevel = access ? ArchiveEpisodesAccessLevel.ReadAndWriteAndDeleteAllUsers : ArchiveEpisodesAccessLevel.ReadOnlySelf;
			}
		}

		#endregion
	}
}
