using System;
using System.Collections.Generic;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Events;

namespace CrowdCounter
{
	/**
	 * In this file you can define your own events, which will be able to appear in the event tree and be able to alert with them.
	 * The core of the system will allow you to create scripts with such events in the future. Event name GUIDs and property module IDs must always be unique,
	 * please regenerate them when you reuse code.
	 * 
	 * Remember, this code will be placed in a plugin library: you will be able to use it in the future plugin systems as well, but not anywhere else.
	 */
	/// <summary>
	/// Возможное событие. Не удалять.
	/// </summary>
	[System.Serializable]
	[EventLocalizedName("Plugins.CrowdCounter.CrowdCountAlertEventName")]
	[EventSaveable(EventSaveMode.SaveToFileDatabaseIfCondition, "Crowd")]
	[EventTreePath(@"EventTree.Analysers")]
	[System.Runtime.InteropServices.Guid("43B38E36-DC99-41B7-98F2-1E4FFC7CE912")]
	[EventIsUsedInHttpApiAttribute()]
	public class CrowdCountAlertEvent : RawEvent
	{
		/// <summary>
		/// Возможное имя сработавщей зоны. Не удалять.
		/// </summary>
		[EventFieldLocalizedName("Plugins.CrowdCounter.ZoneNameParamName")]
		[EventFieldIsUsedInHttpApiAttribute()]
		[EventFieldSaveableOrScenariesUsable(0, false, true)]
		public string ZoneName;

		/// <summary>
		/// Возможное текущее количество людей. Не удалять.
		/// </summary>
		[EventFieldLocalizedName("Plugins.CrowdCounter.ZoneCntParamName")]
		[EventFieldSaveableOrScenariesUsable(1, false, true)]
		[EventFieldIsUsedInHttpApiAttribute()]
		public int ZoneCnt;

		public CrowdCountAlertEvent(string comment)
		{
			this.Comment = comment;
		}

		public override EventTextDescription GetDescription(Gardalor.RealTimeFrameProviding.IToStringConverter converter)
		{
			return new EventTextDescription(String.Format("{0}: \"{1}\"", Localization.Strings.Plugins.CrowdCounter.CrowdCountAlertEventNameComment, ZoneName));
		}
	}

	[System.Serializable]
	[EventLocalizedName("Plugins.CrowdCounter.CrowdCountNoticeEventName")]
	[EventNotUseInScenarios]
	[System.Runtime.InteropServices.Guid("057DA7C7-A5A0-4753-9576-5655395AB9C4")]
	public class CrowdCountNoticeEvent : RawEvent
	{
		public CrowdCountNoticeEvent(string comment)
		{
			this.Comment = comment;
		}
	}

	[System.Serializable]
	[EventLocalizedName("Plugins.CrowdCounter.CrowdCountCalmEventName")]
	[EventNotUseInScenarios]
	[System.Runtime.InteropServices.Guid("F7DE01DE-15EE-4D32-B94B-615C4A109C29")]
	public class CrowdCountCalmEvent : RawEvent
	{
		public CrowdCountCalmEvent(string comment)
		{
			this.Comment = comment;
		}
	}

	[System.Serializable]
	[EventLocalizedName("Plugins.CrowdCounter.CrowdCountEventName")]
	[EventSaveable(EventSaveMode.OnlySaveToFileDatabase, "Crowd")]
	[EventNotUseInScenarios]
	[System.Runtime.InteropServices.Guid("2B549FEB-E42C-4B51-822D-66A8872ED193")]
	public class CrowdCountEvent : RawEvent
	{
		public CrowdCountEvent(string comment)
		{
			this.Comment = comment;
		}
	}


	/// <summary>
	/// Событие визуализаторов. Имееет поля с данными для визуализации.
	/// </summary>
	[System.Serializable]
	[EventLocalizedName("Plugins.CrowdCounter.CrowdCountCalmEventName")]
	[EventNotUseInScenarios]
	[System.Runtime.InteropServices.Guid("B706BFE3-AB9E-4082-AB88-92DF8B1A772D")]
	public class CrowdCountVisEvent : RawEvent
	{
		public List<CrowdCountZoneData> Data; // зоны 

		public CrowdCountVisEvent(string comment)
		{
			this.Comment = comment;
			this.Data = new List<CrowdCountZoneData>();
		}
	}

	[System.Serializable]
	public class DetectZoneDef
	{
		public DetectZoneDef()
		{
			this.name = "";
			this.zone = System.Windows.Rect.Empty;
		}

		private string name;
		private System.Windows.Rect zone;
		[System.Runtime.Serialization.OptionalField]
		private int cntMed;
		[System.Runtime.Serialization.OptionalField]
		private int cntMax;

		/// <summary>
		/// имя. Дефолтное - пустая строка.
		/// </summary>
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

		/// <summary>
		/// Zero thresholds, as found in data saved without them, become 50 and 100.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		internal void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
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

	[System.Serializable]
	public class CrowdCounterSettings
	{
		public Gardalor.Analysis.PerspectiveInitialiseSettings PerspectiveSettings;

		/** <p:ControlId p:Name="DetectionZones" p:Title=" " /> **/
		public List<DetectZoneDef> DetectionAreas = DefaultDetectionArea();
		/** <p:ControlId p:Name="CntMaxTotal" p:Title=" " p:DefaultValue="100"/> **/
		public int CntMaxTotal;
		/** <p:ControlId p:Name="CntMedTotal" p:Title=" " p:DefaultValue="50"/> **/
		public int CntMedTotal;
		/** <p:ControlId p:Name="CalcMode" p:Title=" " /> **/
		[System.Runtime.Serialization.OptionalField]
		public CrowdCounterMode Mode;
		/** <p:ControlId p:Name="FixSize" p:Title=" " p:DefaultValue="0.45x0.45" /> **/
		[System.Runtime.Serialization.OptionalField]
		public System.Windows.Rect HumanRect;

		public CrowdCounterSettings()
		{
		}

		/// <summary>
		/// Пытается скопировать для недостающих полей старый объект, либо дефолтно их перезапуливает.
		/// </summary>
		public CrowdCounterSettings(CrowdCounterSettings oldSettings)
		{
			// in case settings are zero - get the defaults
			if (oldSettings == null)
				oldSettings = DefaultSettings();

			this.PerspectiveSettings = oldSettings.PerspectiveSettings;

			if (oldSettings.DetectionAreas == null || oldSettings.DetectionAreas.Count == 0)
			{
				this.DetectionAreas = DefaultDetectionArea();
			}
			else
			{
				// Shallow copy: the zone objects are shared with oldSettings.
				this.DetectionAreas = new List<DetectZoneDef>(oldSettings.DetectionAreas);
			}
			this.CntMaxTotal = oldSettings.CntMaxTotal;
			this.CntMedTotal = oldSettings.CntMedTotal;
			this.Mode = oldSettings.Mode;
			this.HumanRect = oldSettings.HumanRect;
		}

		public static CrowdCounterSettings DefaultSettings()
		{
			CrowdCounterSettings o = new CrowdCounterSettings()
			{
				PerspectiveSettings = new Gardalor.Analysis.PerspectiveInitialiseSettings(),
				DetectionAreas = DefaultDetectionArea(),
				Mode = CrowdCounterMode.Crowd,
				HumanRect = new System.Windows.Rect(0.45, 0.45, 0.1, 0.1)
			};
			return o;
		}

		private static List<DetectZoneDef> DefaultDetectionArea()
		{
			// Whole-frame zone with thresholds 50 and 100, unlike the queue default of 5 and 10.
			DetectZoneDef zoneDef = new DetectZoneDef()
			{
				Zone = new System.Windows.Rect(0, 0, 1, 1),
				Name = Localization.Strings.Plugins.CrowdCounter.DefaultZoneName + " 0",
				CntMax = 100,
				CntMed = 50,
			};
			return new List<DetectZoneDef>() { zoneDef };
		}

		[System.Runtime.Serialization.OnDeserialized]
		internal void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
		{
			// Mode is missing from older data and deserializes as the enum's zero value, which is
			// replaced with Crowd.
			if( this.Mode == 0 )
			{
				this.Mode = CrowdCounterMode.Crowd;
			}
			if (this.HumanRect == System.Windows.Rect.Empty || this.HumanRect == new System.Windows.Rect())
			{
				this.HumanRect = new System.Windows.Rect(0.45, 0.45, 0.1, 0.1);
			}
		}
	}
}
