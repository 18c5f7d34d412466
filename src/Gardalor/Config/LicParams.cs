/*
 * Holds a license's limits and switches as 100 integer slots in licValues, with each public
 * property reading or writing one fixed slot named by the Item constants near the end of the
 * class. Counts are stored as they are, and flags as 0 or 1. The expiry is stored as a month count
 * from a 2012 base, editions and product type as enum values checked on read, and optional
 * features as bits in one slot. The indexer routes each CountedLicElements value to one of these
 * properties so callers can handle counted limits generically. Equality compares the slot arrays
 * only. After deserialization, short arrays are padded and Ultra editions whose feature slot was
 * never written get every feature enabled.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using Localization;

namespace Gardalor.Config
{
	[Serializable]
	[GardalorSerializable]
	public class LicParams
	{
		/// <summary>
		/// Length of licValues. Every slot constant must stay below it, and OnDeserializedMethod
		/// pads shorter deserialized arrays up to this size.
		/// </summary>
		public const int MaxSlotsCount = 100;

		/// <summary>
		/// Maps a counted element to its limit property. Each enum member needs a case in both the
		/// getter and the setter; a member missing from either falls to default and throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public int this[CountedLicElements element]
		{
			get
			{
				switch (element)
				{
					case CountedLicElements.Channels:
						return this.MaxCameras;
					case CountedLicElements.Sound:
						return this.MaxSoundChannels;
					case CountedLicElements.Ptz:
						return this.MaxPTZChannels;
					case CountedLicElements.FaceDetection:
						return this.MaxFaceDetectorChannels;
					case CountedLicElements.InteractiveSearch:
						return this.MaxInteractiveSearchChannels;
					case CountedLicElements.CrowdCounting:
						return this.MaxCrowdCountingChannels;
					case CountedLicElements.PlateRecognition:
						return this.MaxPlateRecognChannels;
					case CountedLicElements.PeopleCounter:
						return this.MaxPeopleCntChannels;
					case CountedLicElements.Tracking:
						return this.MaxTrackingChannels;
					case CountedLicElements.NonRegistratorChannels:
						// NonRegistratorChannels has no slot of its own and is derived on every
						// read; e.g. 16 cameras with RegistratorChannels 6 gives 10.
						return this.MaxCameras - this.RegistratorChannels;
					case CountedLicElements.HeatMap:
						return this.MaxHeatMapChannels;
					case CountedLicElements.QueueCounter:
						return this.MaxQueueCounterChannels;
					case CountedLicElements.AbandonedObjects:
						return this.MaxAbandonedObjectChannels;
					case CountedLicElements.ReservedChannels:
						return this.MaxReservedChannels;
					case CountedLicElements.FireAndSmoke:
						return this.MaxFireAndSmokeChannels;
					case CountedLicElements.PersonalControl:
						return this.MaxPersonalControlChannels;
					case CountedLicElements.LoudSound:
						return this.MaxLoudSoundChannels;
					case CountedLicElements.FishEye:
						return this.MaxFishEyeChannels;
					case CountedLicElements.AutoMarshal:
						return this.MaxAutoMarshalChannels;
					case CountedLicElements.PeopleCounter3D:
						return this.MaxPeopleCnt3DChannels;
					case CountedLicElements.HardHatDetection:
						return this.MaxHardHatDetectionChannels;
					case CountedLicElements.ShelfFullness:
						return this.MaxShelfFullnessDetectors;
					case CountedLicElements.LightFaceRecognition:
						return this.MaxLightFaceRecognitionChannels;
					case CountedLicElements.CompleteFaceRecognition:
						return this.MaxCompleteFaceRecognitionChannels;
					case CountedLicElements.VisitorStatisticsFaceRecognition:
						return this.MaxVisitorStatisticsFaceRecognitionChannels;
					case CountedLicElements.CameraBuiltInAnalyst:
						return this.MaxCameraBuiltInAnalystChannels;
					case CountedLicElements.PosTerminal:
						return this.MaxPosTerminalChannels;
					default:
						throw new ArgumentOutOfRangeException("Not all coantedlicelements are registered in LicParams.");
				}
			}
			set
			{
				switch (element)
				{
					case CountedLicElements.Channels:
						this.MaxCameras = value;
						break;
					case CountedLicElements.Sound:
						this.MaxSoundChannels = value;
						break;
					case CountedLicElements.Ptz:
						this.MaxPTZChannels = value;
						break;
					case CountedLicElements.FaceDetection:
						this.MaxFaceDetectorChannels = value;
						break;
					case CountedLicElements.InteractiveSearch:
						this.MaxInteractiveSearchChannels = value;
						break;
					case CountedLicElements.CrowdCounting:
						this.MaxCrowdCountingChannels = value;
						break;
					case CountedLicElements.PlateRecognition:
						this.MaxPlateRecognChannels = value;
						break;
					case CountedLicElements.PeopleCounter:
						this.MaxPeopleCntChannels = value;
						break;
					case CountedLicElements.Tracking:
						this.MaxTrackingChannels = value;
						break;
					case CountedLicElements.NonRegistratorChannels:
						// Writing the derived value stores its complement in RegistratorChannels,
						// so MaxCameras must already hold its final value. With MaxCameras 16,
						// setting 10 stores 6; if MaxCameras later becomes 20, the getter returns
						// 14.
						this.RegistratorChannels = this.MaxCameras - value;
						break;
					case CountedLicElements.HeatMap:
						this.MaxHeatMapChannels = value;
						break;
					case CountedLicElements.QueueCounter:
						this.MaxQueueCounterChannels = value;
						break;
					case CountedLicElements.AbandonedObjects:
						this.MaxAbandonedObjectChannels = value;
						break;
					case CountedLicElements.ReservedChannels:
						this.MaxReservedChannels = value;
						break;
					case CountedLicElements.FireAndSmoke:
						this.MaxFireAndSmokeChannels = value;
						break;
					case CountedLicElements.PersonalControl:
						this.MaxPersonalControlChannels = value;
						break;
					case CountedLicElements.LoudSound:
						this.MaxLoudSoundChannels = value;
						break;
					case CountedLicElements.FishEye:
						this.MaxFishEyeChannels = value;
						break;
					case CountedLicElements.AutoMarshal:
						this.MaxAutoMarshalChannels = value;
						break;
					case CountedLicElements.PeopleCounter3D:
						this.MaxPeopleCnt3DChannels = value;
						break;
					case CountedLicElements.HardHatDetection:
						this.MaxHardHatDetectionChannels = value;
						break;
					case CountedLicElements.ShelfFullness:
						this.MaxShelfFullnessDetectors = value;
						break;
					case CountedLicElements.LightFaceRecognition:
						this.MaxLightFaceRecognitionChannels = value;
						break;
					case CountedLicElements.CompleteFaceRecognition:
						this.MaxCompleteFaceRecognitionChannels = value;
						break;
					case CountedLicElements.VisitorStatisticsFaceRecognition:
						this.MaxVisitorStatisticsFaceRecognitionChannels = value;
						break;
					case CountedLicElements.CameraBuiltInAnalyst:
						this.MaxCameraBuiltInAnalystChannels = value;
						break;
					case CountedLicElements.PosTerminal:
						this.MaxPosTerminalChannels = value;
						break;
					default:
						throw new ArgumentOutOfRangeException("Not all coantedlicelements are registered in LicParams.");
				}
			}
		}
		#region Параметры

		#region Счетчики

		/// <summary>
		/// Backing store for every numeric, flag, date and bit-field parameter, indexed by the Item
		/// constants. A new instance is all zeros: every count is 0, there is no time limit, the
		/// video wall reads as disabled and every optional feature reads as disabled.
		/// </summary>
		private int[] licValues = new int[MaxSlotsCount];

		public int MaxCameras
		{
			get { return this.licValues[ItemMaxCameras]; }
			set { this.licValues[ItemMaxCameras] = value; }
		}

		public int MaxServers
		{
			get { return this.licValues[ItemMaxServers]; }
			set { this.licValues[ItemMaxServers] = value; }
		}

		public bool IsMaxClientsLimited
		{
			// Any MaxClients value below 300 counts as a limit; 300 or more reads as not limited.
			get { return this.MaxClients < 300; }
		}
		public int MaxClients
		{
			get { return this.licValues[ItemMaxClients]; }
			set { this.licValues[ItemMaxClients] = value; }
		}

		public int MaxSoundChannels
		{
			get { return this.licValues[ItemMaxSoundChannels]; }
			set { this.licValues[ItemMaxSoundChannels] = value; }
		}

		public int MaxPTZChannels
		{
			get { return this.licValues[ItemMaxPtzChannels]; }
			set { this.licValues[ItemMaxPtzChannels] = value; }
		}

		public int MaxFaceDetectorChannels
		{
			get { return this.licValues[ItemMaxFaceDetectorChannels]; }
			set { this.licValues[ItemMaxFaceDetectorChannels] = value; }
		}

		public int MaxInteractiveSearchChannels
		{
			get { return this.licValues[ItemMaxInteractiveSearchChannels]; }
			set { this.licValues[ItemMaxInteractiveSearchChannels] = value; }
		}

		public bool CanRunX64
		{
			// Any non-zero slot value reads as true, while the setter only ever writes 0 or 1.
			get { return this.licValues[ItemCanRunX64] != 0; }
			set
			{ 
				if (value)
				{
					this.licValues[ItemCanRunX64] = 1;
				}
				else
				{
					this.licValues[ItemCanRunX64] = 0;
				}
			}
		}

		/// <summary>
		/// Lookup from the code kept in the face-recognition database slot to the real size: code 0
		/// gives 0, code 2 gives 50 and code 9 gives -1. It is indexed by
		/// GetMaxFaceRecognDatabaseSizeRealValue.
		/// </summary>
		private static readonly int[] MaxFaceRecognDatabaseSizeRealCounts = {0, 10, 50, 100, 200, 500, 1000, 2000, 5000, -1};

		public bool IsVideoWallDisabled
		{
			// The slot stores enabled-ness, so this flag is its inverse: 0 in the slot reads as
			// disabled.
			get { return this.licValues[ItemVideowallEnabled] == 0; }
			// true writes 0 and false writes 1, keeping the inversion consistent with the getter.
			set { this.licValues[ItemVideowallEnabled] = (value ? 0 : 1); }
		}

		public int MaxPlateRecognChannels
		{
			get { return this.licValues[ItemMaxPlateRecognChannels]; }
			set { this.licValues[ItemMaxPlateRecognChannels] = value; }
		}

		public int MaxPeopleCntChannels
		{
			get { return this.licValues[ItemMaxPeopleCntChannels]; }
			set { this.licValues[ItemMaxPeopleCntChannels] = value; }
		}

		public int MaxTrackingChannels
		{
			get { return this.licValues[ItemMaxTrackingChannels]; }
			set { this.licValues[ItemMaxTrackingChannels] = value; }
		}

	    public int MaxHeatMapChannels
	    {
            get { return this.licValues[ItemMaxHeatMapChannels]; }
            set { this.licValues[ItemMaxHeatMapChannels] = value; }
	    }

        public int MaxQueueCounterChannels
        {
            get { return this.licValues[ItemMaxQueueCounterChannels]; }
            set { this.licValues[ItemMaxQueueCounterChannels] = value; }
        }

		public int MaxAbandonedObjectChannels
		{
			get { return this.licValues[ItemMaxAbandonedObjectChannels]; }
			set { this.licValues[ItemMaxAbandonedObjectChannels] = value; }
		}

	    public int MaxCrowdCountingChannels
	    {
            get { return this.licValues[ItemCrowdCountingChannels]; }
            set { this.licValues[ItemCrowdCountingChannels] = value; }
	    }

		public int MaxFireAndSmokeChannels
		{
			get { return licValues[ItemMaxFireAndSmokeChannels]; }
			set { licValues[ItemMaxFireAndSmokeChannels] = value; }
		}

		public int MaxPersonalControlChannels
		{
			get { return licValues[ItemMaxPersonalControlChannels]; }
			set { licValues[ItemMaxPersonalControlChannels] = value; }
		}

        public int MaxLoudSoundChannels
        {
            get { return this.licValues[ItemMaxLoudSoundChannels]; }
            set { this.licValues[ItemMaxLoudSoundChannels] = value; }
        }

		public int TimeLimitIntValue
		{
			// Raw month count behind TimeLimit, 0 when unlimited. It has no setter; SetTimeLimit
			// writes the slot directly.
			get { return this.licValues[ItemTimeLimit]; }
		}

		#endregion

		#region Даты

		/// <summary>
		/// OptionalField lets data serialized without this field load; the field then stays null
		/// and TimeLimit decodes the slot instead.
		/// </summary>
		[OptionalField]
		private DateTime? _timeLimit;

		/// <summary>
		/// The expiry is held two ways: the exact DateTime last assigned, and a month count in the
		/// slot where month 0 is the first month of 2012.
		/// </summary>
		public DateTime? TimeLimit
		{
			get
			{
				// A cached date wins over the slot, so after assignment the getter returns the
				// exact date rather than the month-rounded one.
				if (this._timeLimit != null)
					return this._timeLimit;

				// A slot value of 0 means no expiry.
				if (this.licValues[ItemTimeLimit] == 0)
					return null;

				// Splits the month count into year and month; e.g. slot 27 gives 2012 + 27 / 12 =
				// two years past the base, and month 27 % 12 + 1 = 4.
				int initYear = 2012 + this.licValues[ItemTimeLimit] / 12;
				int initMonth = (this.licValues[ItemTimeLimit]) % 12 + 1;
				// Day counts per month. February is lengthened whenever year % 4 is 0, which is
				// the only leap test applied.
				int[] daysCount = { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
				if (initYear%4 == 0)
					daysCount[1] = 29;
				DateTime timeLimitValue = new DateTime(initYear, initMonth, 1);
				// Adding the month's length to its first day yields the first day of the following
				// month. For month 4, day 1 plus 30 days is day 1 of month 5; a December rolls
				// into the next year.
				timeLimitValue = timeLimitValue.AddDays(daysCount[initMonth - 1]);
				return timeLimitValue;
			}
			set
			{
				// null clears both the cached date and the slot, so both representations agree on
				// unlimited.
				if (value == null)
				{
					this._timeLimit = null;
					this.licValues[ItemTimeLimit] = 0;
				}
				else
				{
					this._timeLimit = value.Value;
					// Only year and month reach the slot. Any day in month 4 of base year + 2
					// encodes to 2 * 12 + 4 - 1 = 27, and decoding 27 without a cached date gives
					// the first day of month 5.
					this.licValues[ItemTimeLimit] = (value.Value.Year - 2012) * 12 + value.Value.Month - 1;
				}
			}
		}

		public string TimeLimitStringValue
		{
			get
			{
				// Uses the cached exact date if one is set, otherwise the decoded
				// first-of-next-month date, formatted as dd.MM.yyyy.
				return TimeLimit == null ? Strings.Configurator.LicParamsViewer.LicenceTimeNotLimited : TimeLimit.Value.ToString("dd.MM.yyyy");
			}
		}

		public bool IsTimeLimited
		{
			get { return TimeLimit != null; }
		}

    #endregion

		#region Типы и издания продукта

		public ProductTypes ProductType
		{
			get
			{
				// Slot values not defined in ProductTypes read as Unknown instead of an
				// out-of-range enum value.
				return Enum.IsDefined(typeof(ProductTypes), licValues[ItemProductTypes]) ? (ProductTypes)licValues[ItemProductTypes] : ProductTypes.Unknown;
			}
            set 
            {
				// The value is written unchecked, so an undefined value is stored but reads back
				// as Unknown.
				licValues[ItemProductTypes] = (int)value;
            }
		}

		#endregion

		#region Параметры, изменяемые с помощью ЛИФ

		#region Счетчики

		public int RegistratorChannels
		{
			// Stored count behind the derived NonRegistratorChannels case of the indexer.
			get { return licValues[ItemRegistratorChannels]; }
			set { licValues[ItemRegistratorChannels] = value; }
		}

		public int MaxReservedChannels
		{
			get { return licValues[ItemMaxReservedChannels]; }
			set { licValues[ItemMaxReservedChannels] = value; }
		}
		#endregion

		#region Мультиязычность

		public bool IsMultiLanguage
		{
			// Multi-language support is signalled by the invariant culture decoded from the
			// language slot.
			get { return Language.Equals(CultureInfo.InvariantCulture); }
		}

		public CultureInfo Language
		{
			// Conversion between the stored index and a CultureInfo is done entirely by
			// LicLanguageHelper in both directions.
			get { return LicLanguageHelper.ToCultureInfo(licValues[ItemLanguage]); }
			set { licValues[ItemLanguage] = LicLanguageHelper.GetCultureInfoIndex(value); }
		}

		#endregion

		#region Новые каналы
        
		public int MaxAutoMarshalChannels
		{
			get { return licValues[ItemMaxAutoMarshalChannels]; }
			set { licValues[ItemMaxAutoMarshalChannels] = value; }
		}

		public int MaxFishEyeChannels
		{
			get { return licValues[ItemMaxFishEyeChannels]; }
			set { licValues[ItemMaxFishEyeChannels] = value; }
		}

		public int MaxPeopleCnt3DChannels
		{
			get { return licValues[ItemMaxPeopleCnt3DChannels]; }
			set { licValues[ItemMaxPeopleCnt3DChannels] = value; }
		}

		public int MaxHardHatDetectionChannels
		{
			get { return licValues[ItemMaxHardHatDetectionChannels]; }
			set { licValues[ItemMaxHardHatDetectionChannels] = value; }
		}

		public int MaxShelfFullnessDetectors
		{
			get { return licValues[ItemMaxShelfFullnessDetectors]; }
			set { licValues[ItemMaxShelfFullnessDetectors] = value; }
		}
		#endregion

		#region Издания

		public SystemEditions SystemEdition
		{
			get
			{
				// Slot values not defined in SystemEditions fall back to Undefined.
				if (!Enum.IsDefined(typeof(SystemEditions), licValues[ItemSystemEditions]))
					return SystemEditions.Undefined;

				return (SystemEditions)licValues[ItemSystemEditions];
			}
			set 
			{
				licValues[ItemSystemEditions] = (int)value;
			}
		}

		public ProductEditions ProductEdition
		{
			get
			{
				// Slot values not defined in ProductEditions fall back to Lite.
				if (!Enum.IsDefined(typeof(ProductEditions), licValues[ItemProductEditions]))
					return ProductEditions.Lite;

				return (ProductEditions)licValues[ItemProductEditions];
			}
			set
			{
				licValues[ItemProductEditions] = (int)value;
			}
		}
        #endregion

		public bool NetworkLicense
		{
			// Any non-zero slot value is true; the setter normalizes to 1 or 0.
			get { return licValues[ItemNetworkLicense] != 0; }
			set
			{
				if (value)
				{
					this.licValues[ItemNetworkLicense] = 1;
				}
				else
				{
					this.licValues[ItemNetworkLicense] = 0;
				}
			}
		}

		public int MaxLightFaceRecognitionChannels
		{
			get { return licValues[ItemLightFaceRecognitionChannels]; }
			set { licValues[ItemLightFaceRecognitionChannels] = value; }
		}

		public int MaxCompleteFaceRecognitionChannels
		{
			get { return licValues[ItemCompleteFaceRecognitionChannels]; }
			set { licValues[ItemCompleteFaceRecognitionChannels] = value; }
		}

		public int MaxVisitorStatisticsFaceRecognitionChannels
		{
			get { return licValues[ItemVisitorStatisticsFaceRecognitionChannels]; }
			set { licValues[ItemVisitorStatisticsFaceRecognitionChannels] = value; }
		}

		public int MaxFaceRecognDatabaseSize
		{
			// The getter translates the stored code through the lookup table, but the setter
			// stores its argument as is. The argument must therefore be a table index, not a real
			// size: setting 2 reads back 50.
			get { return GetMaxFaceRecognDatabaseSizeRealValue(licValues[ItemMaxFaceRecognDatabaseSize]); }
			set { licValues[ItemMaxFaceRecognDatabaseSize] = value; }
		}

		private static int GetMaxFaceRecognDatabaseSizeRealValue(int licFileValue)
		{
			// Codes within the table's index range, 0 to 9, map directly. A negative code or one
			// of 10 and up is logged and read as 0.
			if (licFileValue >= 0 && licFileValue < MaxFaceRecognDatabaseSizeRealCounts.Length)
				return MaxFaceRecognDatabaseSizeRealCounts[licFileValue];

			LogHost.LogError(string.Format("Unknown value recorded in the slot of restrictions of the number of persons in the database: {0}.", licFileValue));
			return 0;
		}

		public bool IsFaceRecognDatabaseLimited
		{
			// Compares the translated size with 0, so code 0 and any out-of-range code both read
			// as not limited.
			get { return MaxFaceRecognDatabaseSize != 0; }
		}

		#region Отключаемые функции

		private bool IsDisabledFeaturesFilled
		{
			// Bit 0 of the features slot marks that the feature bits have been written at least
			// once. SetDisabledFeature sets it, and OnDeserializedMethod checks it before
			// migrating.
			get { return IsBitSetToOne(ItemDisabledFeatures, DisabledFeaturesFilledBitNumber); }
		}

		/// <summary>
		/// Each feature flag is one bit in the ItemDisabledFeatures slot, with 1 meaning enabled.
		/// These properties expose the inverse through IsFeatureDisabled and SetDisabledFeature.
		/// </summary>
		public bool IsMessengerDisabled
		{
			get { return IsFeatureDisabled(MessengerFeatureBitNumber); }
			set { SetDisabledFeature(MessengerFeatureBitNumber, value); }
		}

		public bool IsDuplicateArchiveDisabled
		{
			get { return IsFeatureDisabled(DuplicateArchiveFeatureBitNumber); }
			set { SetDisabledFeature(DuplicateArchiveFeatureBitNumber, value); }
		}

		public bool IsArchiveThinningDisabled
		{
			get { return IsFeatureDisabled(ArchiveThinningFeatureBitNumber); }
			set { SetDisabledFeature(ArchiveThinningFeatureBitNumber, value); }
		}

		public bool IsMonitoringDisabled
		{
			get { return IsFeatureDisabled(MonitoringFeatureBitNumber); }
			set { SetDisabledFeature(MonitoringFeatureBitNumber, value); }
		}

		public bool IsActiveDirectoryAuthDisabled
		{
			get { return IsFeatureDisabled(ActiveDirectoryAuthFeatureBitNumber); }
			set { SetDisabledFeature(ActiveDirectoryAuthFeatureBitNumber, value); }
		}

		public bool IsJuniorAdminDisabled
		{
			get { return IsFeatureDisabled(JuniorAdminFeatureBitNumber); }
			set { SetDisabledFeature(JuniorAdminFeatureBitNumber, value); }
		}

		public bool IsPriorityPtzDisabled
		{
			get { return IsFeatureDisabled(PriorityPtzFeatureBitNumber); }
			set { SetDisabledFeature(PriorityPtzFeatureBitNumber, value); }
		}

		public bool IsUserBlockingDisabled
		{
			get { return IsFeatureDisabled(UserBlockingFeatureBitNumber); }
			set { SetDisabledFeature(UserBlockingFeatureBitNumber, value); }
		}

		public bool IsConfigurableAccessToPlansDisabled
		{
			get { return IsFeatureDisabled(ConfigurableAccessToPlansFeatureBitNumber); }
			set { SetDisabledFeature(ConfigurableAccessToPlansFeatureBitNumber, value); }
		}

		public bool IsConfigurableAccessToAnaliticsDisabled
		{
			get { return IsFeatureDisabled(ConfigurableAccessToAnaliticsFeatureBitNumber); }
			set { SetDisabledFeature(ConfigurableAccessToAnaliticsFeatureBitNumber, value); }
		}

		public bool IsAlarmOnPlansDisabled
		{
			get { return IsFeatureDisabled(AlarmOnPlansFeatureBitNumber); }
			set { SetDisabledFeature(AlarmOnPlansFeatureBitNumber, value); }
		}

		public bool IsRestConfigurationDisabled
		{
			get { return IsFeatureDisabled(RestConfigurationFeatureBitNumber); }
			set { SetDisabledFeature(RestConfigurationFeatureBitNumber, value); }
		}

		public bool IsArchiveEpisodesFeatureDisabled
		{
			get { return IsFeatureDisabled(ArchiveEpisodesFeatureBitNumber); }
			set { SetDisabledFeature(ArchiveEpisodesFeatureBitNumber, value); }
		}

		private bool IsFeatureDisabled(int featueNumber)
		{
			// A clear bit means disabled, so with an all-zero slot every feature reads as
			// disabled.
			return !IsBitSetToOne(ItemDisabledFeatures, featueNumber);
		}

		private void SetDisabledFeature(int featueNumber, bool isFeatureDisabled)
		{
			// Marks the slot as filled before the first feature write, so a later deserialization
			// no longer meets the migration condition.
			if (!IsDisabledFeaturesFilled)
			{
				SetBitInSlotToOne(ItemDisabledFeatures, DisabledFeaturesFilledBitNumber);
			}

			// Disabling clears the feature's bit and enabling sets it. For example, enabling the
			// messenger on an all-zero slot sets bit 0 and then bit 1, leaving 3.
			if (isFeatureDisabled)
			{
				SetBitInSlotToZero(ItemDisabledFeatures, featueNumber);
			}
			else
			{
				SetBitInSlotToOne(ItemDisabledFeatures, featueNumber);
			}
		}

		#endregion
		#endregion

		#region Зарезервированные параметры

		public bool EchdIntegration
		{
			// Any non-zero slot value is true; the setter writes only 1 or 0.
			get { return licValues[ItemEchdIntegration] != 0; }
			set
			{
				if (value)
				{
					this.licValues[ItemEchdIntegration] = 1;
				}
				else
				{
					this.licValues[ItemEchdIntegration] = 0;
				}
			}
		}

		#endregion

		#region Видеоаналитика от камер
		public int MaxCameraBuiltInAnalystChannels
		{
			get => licValues[ItemMaxCameraBuiltInAnalystChannels];
			set => licValues[ItemMaxCameraBuiltInAnalystChannels] = value;
		}

		#endregion
		#region Видеосервер видеоанализа
		/// <summary>
		/// лицензия на видеосервер видеоаналитики (он же Vmda). true если она есть, false если нет
		/// </summary>
		public bool VideoAnalystServerLicense
		{
			// Same flag encoding as the others: a non-zero value reads true, and the setter writes
			// 1 or 0.
			get => licValues[ItemVideoAnalystServerLicense] != 0;
			set => licValues[ItemVideoAnalystServerLicense] = value ? 1 : 0;
		}
		#endregion

		#region Newlicense
		public int MaxPosTerminalChannels
		{
			// Same plain count pattern as the other channel limits; the indexer reaches it through
			// CountedLicElements.PosTerminal.
			get => licValues[ItemMaxPosTerminalChannels];
			set => licValues[ItemMaxPosTerminalChannels] = value;
		}
		#endregion
		#endregion
		/// <summary>
		/// Slot indexes into licValues. These form the stored layout of the serialized array, so
		/// changing one makes existing data be read from a different slot.
		/// </summary>
		private const int ItemMaxCameras = 0;
		private const int ItemMaxServers = 1;
		private const int ItemMaxClients = 2;
		private const int ItemMaxSoundChannels = 3;
		private const int ItemMaxPtzChannels = 4;
		private const int ItemMaxFaceDetectorChannels = 5;
		private const int ItemMaxInteractiveSearchChannels = 6;
		private const int ItemCanRunX64 = 7;
		private const int ItemVideowallEnabled = 8;
		private const int ItemMaxHardHatDetectionChannels = 9;
		private const int ItemCrowdCountingChannels = 11;
		private const int ItemMaxPlateRecognChannels = 12;
		private const int ItemMaxPeopleCntChannels = 13;
		private const int ItemMaxTrackingChannels = 14;
		private const int ItemTimeLimit = 15;
		private const int ItemProductTypes = 16;
		private const int ItemRegistratorChannels = 17;
		private const int ItemMaxHeatMapChannels = 18;
		private const int ItemMaxQueueCounterChannels = 19;
		private const int ItemMaxAbandonedObjectChannels = 20;
		private const int ItemMaxReservedChannels = 21;
		private const int ItemMaxFireAndSmokeChannels = 22;
		private const int ItemLanguage = 23;
		private const int ItemMaxLoudSoundChannels = 24;
        private const int ItemMaxFishEyeChannels = 25;
		private const int ItemMaxPersonalControlChannels = 26;
        private const int ItemMaxPeopleCnt3DChannels = 27;
		private const int ItemMaxAutoMarshalChannels = 28;
		private const int ItemMaxFaceRecognDatabaseSize = 29;
	    private const int ItemMaxShelfFullnessDetectors = 30;
		private const int ItemSystemEditions = 31;
		private const int ItemProductEditions = 32;
		private const int ItemNetworkLicense = 33;
		private const int ItemLightFaceRecognitionChannels = 34;
		private const int ItemCompleteFaceRecognitionChannels = 35;
		private const int ItemVisitorStatisticsFaceRecognitionChannels = 36;
		private const int ItemEchdIntegration = 37;
		private const int ItemMaxCameraBuiltInAnalystChannels = 38;
		private const int ItemVideoAnalystServerLicense = 39;
		private const int ItemMaxPosTerminalChannels = 40;
		/// <summary>
		/// Bit-field slot for optional features, addressed with the bit numbers that follow.
		/// </summary>
		private const int ItemDisabledFeatures = 51;

		/// <summary>
		/// Bit 0 is the filled marker, not a feature; bits 1 to 13 each hold one feature's enabled
		/// bit.
		/// </summary>
		private const int DisabledFeaturesFilledBitNumber = 0;
		private const int MessengerFeatureBitNumber = 1;
		private const int DuplicateArchiveFeatureBitNumber = 2;
		private const int ArchiveThinningFeatureBitNumber = 3;
		private const int MonitoringFeatureBitNumber = 4;
		private const int ActiveDirectoryAuthFeatureBitNumber = 5;
		private const int JuniorAdminFeatureBitNumber = 6;
		private const int PriorityPtzFeatureBitNumber = 7;
		private const int UserBlockingFeatureBitNumber = 8;
		private const int ConfigurableAccessToPlansFeatureBitNumber = 9;
		private const int ConfigurableAccessToAnaliticsFeatureBitNumber = 10;
		private const int AlarmOnPlansFeatureBitNumber = 11;
		private const int RestConfigurationFeatureBitNumber = 12;
		private const int ArchiveEpisodesFeatureBitNumber = 13;
		#region Общие методы

		public LicParams()
		{           	
		}

		[System.Runtime.Serialization.OnDeserialized]
		private void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
		{
			// A shorter deserialized array is padded with zeros up to MaxSlotsCount, so every slot
			// index stays in bounds and slots absent from the data read as 0.
			if (licValues.Length < MaxSlotsCount)
			{
				Array.Resize(ref licValues, MaxSlotsCount);
			}
			// Migration runs only when bit 0 is clear and the edition is Ultra or Ultra2019; other
			// editions keep the all-disabled reading. EnableAllFeatures sets bit 0, so the
			// resulting values no longer meet this condition.
			if (!this.IsDisabledFeaturesFilled && (this.ProductEdition == ProductEditions.Ultra || this.ProductEdition == ProductEditions.Ultra2019))
			{
				//Миграция для старых лиценз-файлов
				this.EnableAllFeatures();
			}
		}

		public void SetTimeLimit(int timeLimit)
		{
			// Writes the raw month count without touching _timeLimit, so a cached exact date still
			// takes precedence when TimeLimit is read.
			licValues[ItemTimeLimit] = timeLimit;
		}
				
        /// <summary>
        /// сравнение содержимого объекта
        /// faster way
        /// </summary>
        /// <param name="obj">объект</param>
        /// <returns>true - содержимое равно</returns>
        public override bool Equals(object obj)
        {
            // Equality rests on slot contents through IsLicenseParamsChanged; the cached exact
            // time limit takes no part in it.
            if (ReferenceEquals(this, obj)) return true;
            var t = obj as LicParams;
            if (t == null) return false;
            return !IsLicenseParamsChanged(t);
        }


		/// <summary>
		/// изменились ли параметры лицензии
		/// </summary>
		public bool IsLicenseParamsChanged(LicParams newLicParams)
		{
			if (newLicParams == null)
				return true;

			// SequenceEqual compares length and then each slot in order, so any differing count,
			// flag, edition or feature bit counts as a change.
			return !licValues.SequenceEqual(newLicParams.licValues);
		}

		public void EnableAllFeatures()
		{
			// Each assignment sets the filled marker and one feature bit. Afterwards bits 0 to 13
			// are all set, a slot value of 16383 if no other bits were set, while bits above 13
			// are kept.
			IsMessengerDisabled = false;
			IsDuplicateArchiveDisabled = false;
			IsArchiveThinningDisabled = false;
			IsMonitoringDisabled = false;
			IsActiveDirectoryAuthDisabled = false;
			IsJuniorAdminDisabled = false;
			IsPriorityPtzDisabled = false;
			IsUserBlockingDisabled = false;
			IsConfigurableAccessToPlansDisabled = false;
			IsConfigurableAccessToAnaliticsDisabled = false;
			IsAlarmOnPlansDisabled = false;
			IsRestConfigurationDisabled = false;
			IsArchiveEpisodesFeatureDisabled = false;
		}

		#region Low-level методы

		/// <summary>
		/// Установить битовые поля
		/// </summary>
		/// <param name="slotNumber">элемент в массиве</param>
		/// <param name="bitPosition">номер бита в элементе массива</param>
		private void SetBitInSlotToZero(int slotNumber, int bitPosition)
		{
			// bitPosition must be 0 to 31 to fit a 32-bit int. slotNumber is not checked here, so
			// an index outside licValues throws from the array access.
			if ((bitPosition < 0) || (bitPosition >= 32))
			{
				throw new ArgumentOutOfRangeException("bitPosition" + string.Format("Set value {0}:{1}.", slotNumber, bitPosition));
			}
			// AND with the inverted mask clears only the chosen bit; e.g. clearing bit 1 of 3
			// leaves 1.
			licValues[slotNumber] = licValues[slotNumber] & ~(1 << bitPosition);
		}

		/// <summary>
		/// Установить битовые поля
		/// </summary>
		/// <param name="slotNumber">элемент в массиве</param>
		/// <param name="bitPosition">номер бита в элементе массива</param>
		private void SetBitInSlotToOne(int slotNumber, int bitPosition)
		{
			if ((bitPosition < 0) || (bitPosition >= 32))
			{
				throw new ArgumentOutOfRangeException("bitPosition" + string.Format("Set value {0}:{1}.", slotNumber, bitPosition));
			}
			// OR sets only the chosen bit. Setting bit 31 makes the slot value negative, which the
			// getter still reads correctly.
			licValues[slotNumber] = licValues[slotNumber] | (1 << bitPosition);
		}

		/// <summary>
		/// Проверить битовое поле
		/// </summary>
		/// <param name="slotNumber">элемент в массиве</param>
		/// <param name="bitPosition">номер бита в элементе массива</param>
		/// <returns></returns>
		private bool IsBitSetToOne(int slotNumber, int bitPosition)
		{
			if ((bitPosition < 0) || (bitPosition >= 32))
			{
				throw new ArgumentOutOfRangeException("bitPosition" + string.Format("Get value {0}:{1}.", slotNumber, bitPosition));
			}
			// Tests the single bit; bit 31 works too, because the masked result is non-zero even
			// though it is negative.
			return (licValues[slotNumber] & (1 << bitPosition)) != 0;
		}
		#endregion
		#endregion
	}
}
