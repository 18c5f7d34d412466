using System;
using System.Collections.Generic;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Events;

/**
 * In this file you can define your own events, which will be able to appear in the event tree and be able to alert with them.
 * The core of the system will allow you to create scripts with such events in the future. Event name GUIDs and property module IDs must always be unique,
 * please regenerate them when you reuse code.
 * 
 * Remember, this code will be placed in a plugin library: you will be able to use it in the future plugin systems as well, but not anywhere else.
 */
namespace QueueCounter
{
	[System.Serializable]
	[EventLocalizedName("Plugins.QueueCounter.QueueCountAlertEventName")]
	[EventSaveable(EventSaveMode.SaveToFileDatabaseIfCondition, "Queue")]
	[EventTreePath(@"EventTree.Analysers")]
	[System.Runtime.InteropServices.Guid("D6F631E7-5F67-420A-9103-99E7AC54E723")]
	[EventIsUsedInHttpApiAttribute()]
	public class QueueCountAlertEvent : RawEvent
	{
		[EventFieldLocalizedName("Plugins.CrowdCounter.ZoneNameParamName")]
		[EventFieldIsUsedInHttpApiAttribute()]
		[EventFieldSaveableOrScenariesUsable(0, false, true)]
		public string ZoneName;

		public QueueCountAlertEvent(string comment)
		{
			this.Comment = comment;
		}

		public override EventTextDescription GetDescription(Gardalor.RealTimeFrameProviding.IToStringConverter converter)
		{
			return new EventTextDescription(String.Format("{0}: \"{1}\"", Localization.Strings.Plugins.QueueCounter.QueueCountAlertEventNameComment, ZoneName));
		}
	}

	[System.Serializable]
	[EventLocalizedName("Plugins.QueueCounter.QueueCountEventName")]
	[EventSaveable(EventSaveMode.OnlySaveToFileDatabase, "Queue")]
	[EventNotUseInScenarios]
	[System.Runtime.InteropServices.Guid("9F5D8D14-E55D-4585-BB7F-C8C4BCA1EEFF")]
	[EventIsUsedInHttpApiAttribute()]
	public class QueueCountEvent : RawEvent
	{
		[EventPropertyIsUsedInHttpApiAttribute()]
		public List<QueueZone> ZoneDatas { get { return ConvertCommentToZoneDatas(Comment); } }
		public QueueCountEvent(string comment)
		{
			this.Comment = comment;
		}
		/// <summary>
		/// Expects the form "zone:count;zone:count", for example "1:3;2:0" gives zones 1 and 2 with
		/// counts 3 and 0.
		/// </summary>
		private static List<QueueZone> ConvertCommentToZoneDatas(string comment)
		{
			List<QueueZone> ret = new List<QueueZone>();
			string[] zoneStrings = comment.Split(';');

			foreach (var zone in zoneStrings)
			{
				// Empty pieces, such as the one after a trailing ';', are skipped.
				if (string.IsNullOrEmpty(zone))
					continue;
				var zoneParts = zone.Split(':');
				int zoneNumber, zoneCount;
				// A piece with a non-numeric part is dropped; a piece with no ':' leaves zoneParts with
				// one element and indexing zoneParts[1] throws.
				if (int.TryParse(zoneParts[0], out zoneNumber) && int.TryParse(zoneParts[1], out zoneCount))
				{
					var queueZone = new QueueZone() { ZoneNumber = zoneNumber, Count = zoneCount };
					ret.Add(queueZone);
				}
			}
			return ret;
		}

	}

	[System.Serializable]
	[EventLocalizedName("Plugins.CrowdCounter.CrowdCountEventName")]
	[EventNotUseInScenarios]
	[System.Runtime.InteropServices.Guid("978BAAF4-0586-4728-8601-0A9FB63F5820")]
	public class QueueCountVisEvent : RawEvent
	{
		public List<QueueCountZoneData> Data; // зоны 
		public List<System.Windows.Rect> ObjCoordList; // координаты найденных людей
		#region Фильтрация 
		public double Fps; //скорость обработки в кадрах в секунду
		public List<DetectionResultFloat> ObjCMTList; // состояния CMT трекинга
		#endregion
		public QueueCountVisEvent(string comment)
		{
			this.Comment = comment;
			// Lists start empty rather than null so consumers can add and enumerate without null
			// checks.
			this.Data = new List<QueueCountZoneData>();
			this.ObjCoordList = new List<System.Windows.Rect>();
			this.ObjCMTList = new List<DetectionResultFloat>();
		}
	}

	[System.Serializable]
	public class DetectZoneDef
	{
		/// <summary>
		/// A new zone has an empty name and an empty rectangle; DefaultZone supplies usable values.
		/// </summary>
		public DetectZoneDef()
		{
			this.name = "";
			this.zone = System.Windows.Rect.Empty;
		}

		private string name;
		private System.Windows.Rect zone;
		/// <summary>
		/// OptionalField lets data saved without these fields still deserialize; missing ones come
		/// back as zero, which OnDeserializedMethod then repairs.
		/// </summary>
		[System.Runtime.Serialization.OptionalField]
		private int cntMed;
		[System.Runtime.Serialization.OptionalField]
		private int cntMax;
		[System.Runtime.Serialization.OptionalField]
		private bool standingPeopleMode;
		[System.Runtime.Serialization.OptionalField]
		private int standingPeopleAlgorithm;
		/// <summary>
		/// These initializers run for normal construction but not during binary deserialization,
		/// hence the zero checks after loading.
		/// </summary>
		[System.Runtime.Serialization.OptionalField]
		private TimeSpan standingPeopleTime = TimeSpan.FromSeconds(5);
		[System.Runtime.Serialization.OptionalField]
		private double standingPeopleSensitivity = 0.5;

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public System.Windows.Rect Zone
		{
			get { return zone; }
			set { zone = value; }
		}

		public int CntMed
		{
			get { return cntMed; }
			set { cntMed = value; }
		}

		public int CntMax
		{
			get { return cntMax; }
			set { cntMax = value; }
		}

		public bool StandingPeopleMode
		{
			get { return standingPeopleMode; }
			set { standingPeopleMode = value; }
		}

		public int StandingPeopleAlgorithm
		{
			get { return standingPeopleAlgorithm; }
			set { standingPeopleAlgorithm = value; }
		}

		public TimeSpan StandingPeopleTime
		{
			get { return standingPeopleTime; }
			set { standingPeopleTime = value; }
		}

		public double StandingPeopleSensitivity
		{
			get { return standingPeopleSensitivity; }
			set { standingPeopleSensitivity = value; }
		}

		/// <summary>
		/// Zero values are treated as missing after loading. In standing mode the time falls back
		/// to 5 seconds and sensitivity to 0.5; otherwise the thresholds fall back to 50 and 100.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		internal void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
		{
			// Only the branch for the current mode is repaired, so thresholds left at zero stay
			// zero while standing mode is on.
			if (this.StandingPeopleMode)
			{
				if (this.standingPeopleTime.TotalSeconds == 0)
				{
					this.standingPeopleTime = TimeSpan.FromSeconds(5);
				}
				if (this.standingPeopleSensitivity == 0)
				{
					this.standingPeopleSensitivity = 0.5;
				}
			}
			else
			{
				if (this.cntMed == 0)
				{
					this.cntMed = 50;
				}
				if (this.cntMax == 0)
				{
					this.cntMax = 100;
				}
			}
		}

		/// <summary>
		/// Covers the whole frame (0,0 to 1,1, so coordinates look normalized) with thresholds 5
		/// and 10 and standing mode off.
		/// </summary>
		public static DetectZoneDef DefaultZone()
		{
			DetectZoneDef o = new DetectZoneDef()
			{
				Zone = new System.Windows.Rect(0, 0, 1, 1),
				Name = Localization.Strings.Plugins.CrowdCounter.DefaultZoneName + " 0",
				CntMax = 10,
				CntMed = 5,
				StandingPeopleMode = false,
				StandingPeopleAlgorithm = 1,
				StandingPeopleTime = TimeSpan.FromSeconds(5),
				StandingPeopleSensitivity = 0.5
			};

			return o;
		}
	}

	[System.Serializable]
	public class QueueCounterSettings
	{
		[System.Runtime.Serialization.OptionalField]
		public Gardalor.Analysis.PerspectiveInitialiseSettings PerspectiveSettings; // Это и есть та настройка, которая настраивает перспективу в пикселях на экране
		/** <p:ControlId p:Name="DetectionZone" p:Title=" " /> **/
		public List<DetectZoneDef> DetectionAreas = DefaultDetectionArea();
		/** <p:ControlId p:Name="CntMaxTotal" p:Title=" " p:DefaultValue="100"/> **/
		public int CntMaxTotal;
		/** <p:ControlId p:Name="CntMednTotal" p:Title=" " p:DefaultValue="50" /> **/
		public int CntMedTotal;
		/** <p:ControlId p:Name="FixSize" p:Title=" " p:DefaultValue="0.45x0.45" /> **/
		[System.Runtime.Serialization.OptionalField]
		public System.Windows.Rect HumanRect;

		public QueueCounterSettings()
		{
		}

		/// <summary>
		/// A null source falls back to DefaultSettings; an empty or null zone list is replaced by
		/// one default zone.
		/// </summary>
		public QueueCounterSettings(QueueCounterSettings oldSettings)
		{
			// This first instance is always replaced below.
			QueueCounterSettings settingsToCopy = new QueueCounterSettings();

			if(oldSettings == null)
				settingsToCopy = DefaultSettings(); // in case oldSettings is null - get it
			else
				settingsToCopy = oldSettings;

			this.PerspectiveSettings = settingsToCopy.PerspectiveSettings;

			if (settingsToCopy.DetectionAreas == null || settingsToCopy.DetectionAreas.Count == 0)
			{
				this.DetectionAreas = DefaultDetectionArea();
			}
			else
			{
				// The list is new but the zone objects are shared with the source, so editing a
				// zone changes both.
				this.DetectionAreas = new List<DetectZoneDef>(settingsToCopy.DetectionAreas);
			}
			this.CntMaxTotal = settingsToCopy.CntMaxTotal;
			this.CntMedTotal = settingsToCopy.CntMedTotal;
			this.HumanRect = settingsToCopy.HumanRect;
		}

		public static QueueCounterSettings DefaultSettings()
		{
			QueueCounterSettings o = new QueueCounterSettings()
			{
				PerspectiveSettings = new Gardalor.Analysis.PerspectiveInitialiseSettings(),
				DetectionAreas = DefaultDetectionArea(),
				CntMaxTotal = 10,
				CntMedTotal = 5,
				HumanRect = new System.Windows.Rect(0.45, 0.45, 0.1, 0.1)
			};
			return o;
		}

		private static List<DetectZoneDef> DefaultDetectionArea()
		{
			DetectZoneDef zoneDef = DetectZoneDef.DefaultZone();
			return new List<DetectZoneDef>() { zoneDef };
		}

		[System.Runtime.Serialization.OnDeserialized]
		internal void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
		{
			// HumanRect is missing from older data and comes back as a default Rect, not
			// Rect.Empty, so both are replaced.
			if (this.HumanRect == System.Windows.Rect.Empty || this.HumanRect == new System.Windows.Rect())
			{
				this.HumanRect = new System.Windows.Rect(0.45, 0.45, 0.1, 0.1);
			}
		}
	}
}
