/*
 * Describes one alert raised by object tracking as an archivable event. Its stored state is plain
 * fields with save indexes 0 to 9: AlertID, AlertZoneID, alertType, AlertTime, the box x, y, w and
 * h, and the detection class and subclass ints. Typed properties sit on top of these fields. The
 * type and class properties are enum casts. Each box field has two views, Iface as a fraction of
 * 1.0 and Lib as a ushort on a 65000 scale. Both views convert through EventAlertCrdConvertor on
 * every get and set, so writing either one changes the other.
 */
using System;
using System.Runtime.InteropServices;
using CommonTools.Algorithms.Tracking;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Analysis.TrackerNS
{
	/// <summary>
	/// Сообщение, который генерится функцией слежения за объектами
	/// </summary>
	[Serializable]
	[GardalorSerializable] 
	// ReSharper disable once ClassNeverInstantiated.Global
	[EventSource("86C4DA90-11F3-4EF6-9420-8EAEB1D565A0")]
	[DistributeEventOnArchiveServer(true, false)]
	[Guid("D1756C3F-1F05-3966-BF2A-8FB847B87D21")]
	public class TrackAlertEvent : RawEvent
	{
		/// <summary>
		/// Параметры зоны
		/// </summary>
		private AlertZone alertSettings;

		/// <summary>
		/// Id уведомления
		/// </summary>
		[EventFieldSaveableOrScenariesUsable(0, true)]
		public Guid AlertID;

		/// <summary>
		/// Id зоны
		/// </summary>
		[EventFieldSaveableOrScenariesUsable(1, true, true)]
		[EventGuidDescriptionForVideoAnalystZones("86C4DA90-11F3-4EF6-9420-8EAEB1D565A0")]
		[EventFieldLocalizedName("UnifiedLog.AlarmEventInfoTypeName")]
		public Guid AlertZoneID;

		/// <summary>
		/// Тип уведомления
		/// </summary>
		[EventFieldIsUsedInOnvif]
		[EventFieldSaveableOrScenariesUsable(2, false, true)]
		[EventEnumDescriptionForIntField(typeof(TrackingAlertType))]
		[EventFieldIsUsedInHttpApi]
		[EventFieldLocalizedName("GUI.Tracker.AlertCommonControl.AlertType")]
		protected int alertType;

		/// <summary>
		/// Тип уведомления
		/// </summary>
		public AlertZoneType AlertType
		{
			// The cast does not check the value, so any stored int comes back as an AlertZoneType,
			// defined or not.
			get { return (AlertZoneType)alertType; }
			set { alertType = (int) value; }
		}

		/// <summary>
		/// Время сбывании уведомления
		/// </summary>
		[EventFieldIsUsedInHttpApi]
		[EventFieldSaveableOrScenariesUsable(3, false)]
		public long AlertTime;

		/// <summary>
		/// Параметры зоны
		/// </summary>
		public AlertZone AlertSettings
		{
			get { return this.alertSettings; }
			set { this.alertSettings = value; }
		}

		/// <summary>
		/// X
		/// </summary>
		[EventFieldSaveableOrScenariesUsable(4, false)]
		protected int x;

		/// <summary>
		/// X
		/// </summary>
		[EventPropertyIsUsedInHttpApi("Left")]
		public double XIface
		{
			// For example, x = 1073741823 reads as about 0.5.
			get { return EventAlertCrdConvertor.ConvertDatabaseToIfaseCrd(x); }
			// Setting 0.5 stores Math.Round(1073741823.5), which is 1073741824. Values much above
			// 1.0 push the product past int range before the cast.
			set { x = EventAlertCrdConvertor.ConvertIfaceToDatabaseCrd(value); }
		}

		public ushort XLib
		{
			// The Lib scale is coarser: XLib 1 stores 33038, and that stored value reads back as
			// XLib 1.
			get { return EventAlertCrdConvertor.ConvertDBToLib(x); }
			// ushort allows up to 65535, but anything above 65000 maps past int.MaxValue.
			set { x = EventAlertCrdConvertor.ConvertLibToDB(value); }
		}

		/// <summary>
		/// Y
		/// </summary>
		[EventFieldSaveableOrScenariesUsable(5, false)]
		protected int y;

		/// <summary>
		/// Y
		/// </summary>
		[EventPropertyIsUsedInHttpApi("Top")]
		public double YIface
		{
			// These use the same conversions as XIface, applied to y.
			get { return EventAlertCrdConvertor.ConvertDatabaseToIfaseCrd(y); }
			set { y = EventAlertCrdConvertor.ConvertIfaceToDatabaseCrd(value); }
		}

		public ushort YLib
		{
			// These use the same conversions as XLib, applied to y.
			get { return EventAlertCrdConvertor.ConvertDBToLib(y); }
			set { y = EventAlertCrdConvertor.ConvertLibToDB(value); }
		}

		/// <summary>
		/// Ширина
		/// </summary>
		[EventFieldSaveableOrScenariesUsable(6, false)]
		protected int w;

		/// <summary>
		/// Ширина
		/// </summary>
		[EventPropertyIsUsedInHttpApi("Width")]
		public double WIface
		{
			// The width uses the fraction scale, so a full-frame width reads 1.0.
			get { return EventAlertCrdConvertor.ConvertDatabaseToIfaseCrd(w); }
			set { w = EventAlertCrdConvertor.ConvertIfaceToDatabaseCrd(value); }
		}

		public ushort WLib
		{
			// These use the same conversions as XLib, applied to w.
			get { return EventAlertCrdConvertor.ConvertDBToLib(w); }
			set { w = EventAlertCrdConvertor.ConvertLibToDB(value); }
		}

		/// <summary>
		/// Высота
		/// </summary>
		[EventFieldSaveableOrScenariesUsable(7, false)]
		protected int h;

		/// <summary>
		/// Высота
		/// </summary>
		[EventPropertyIsUsedInHttpApi("Height")]
		public double HIface
		{
			// The height uses the fraction scale in the same way as the width.
			get { return EventAlertCrdConvertor.ConvertDatabaseToIfaseCrd(h); }
			set { h = EventAlertCrdConvertor.ConvertIfaceToDatabaseCrd(value); }
		}

		public ushort HLib
		{
			// These use the same conversions as XLib, applied to h.
			get { return EventAlertCrdConvertor.ConvertDBToLib(h); }
			set { h = EventAlertCrdConvertor.ConvertLibToDB(value); }
		}

		/// <summary>
		/// Определенный класс объекта
		/// </summary>
		[EventFieldSaveableOrScenariesUsable(8, false)]
		[EventEnumDescriptionForIntField(typeof(DetectionClasses))]
		[EventFieldLocalizedName("Plugins.Tracking.Objects")]
		protected int DetectionClasses;

		public DetectionClasses DetectionClass
		{
			// The stored int is cast without validation.
			get { return (DetectionClasses)DetectionClasses; }
			set { DetectionClasses = (int)value; }
		}

		/// <summary>
		/// Определенный класс объекта
		/// </summary>
		[EventFieldSaveableOrScenariesUsable(9, false)]
		[EventEnumDescriptionForIntField(typeof(DetectionSubClasses))]
		[EventFieldLocalizedName("Plugins.Tracking.VehicleType")]
		protected int AlertObjectTypes;

		/// <summary>
		/// The subclass stays a raw int here; only the field's attribute ties it to
		/// DetectionSubClasses.
		/// </summary>
		public int DetectionSubClass
		{
			get { return AlertObjectTypes; }
			set { AlertObjectTypes = value; }
		}

		/// <summary>
		/// Unlike the fields above, this one carries no save index attribute.
		/// </summary>
		[EventFieldIsUsedInHttpApi]
		public Guid TrajectoryId;
	}
}
