/*
 * Option enums for the tracker: counter reset period, tracker commands, legacy object classes,
 * optical-flow sensitivity, people-counting camera placement and method, and tracking alert types.
 * Description attributes hold resource-style keys rather than display text. Members without
 * explicit values are numbered from zero in declaration order, so inserting or reordering members
 * shifts the numbers of serializable settings.
 */
using System;
using System.ComponentModel;

namespace Gardalor.Analysis.TrackerNS
{
	/// <summary>
	/// Период сброса счетчика.
	/// </summary>
	public enum CntResetPeriodType
	{
		/// <summary>
		/// Implicit values run 0 to 3, so rpNoReset is what an uninitialized field holds.
		/// </summary>
		[Description( "GUI.Tracker.ZeroTimeSetterPCControl.ResetPeriodNoReset" )]
		rpNoReset,
		[Description( "GUI.Tracker.ZeroTimeSetterPCControl.ResetPeriod12Hour" )]
		rp12Hour,
		[Description( "GUI.Tracker.ZeroTimeSetterPCControl.ResetPeriod1Day" )]
		rp1Day,
		[Description( "GUI.Tracker.ZeroTimeSetterPCControl.ResetPeriod7Day" )]
		rp7Day
	}

	/// <summary>
	/// Команды трекера.
	/// </summary>
	public enum CommandType
	{
		GetChannelSettings,
		GetGeneralSettings
	}

	/// <summary>
	/// Классы объектов.
	/// </summary>
	[Obsolete( "Left for compatibility with previous versions" )]
	[Flags]
	public enum ObjectClasses
	{
		/// <summary>
		/// Bit values combine under Flags, e.g. Person | Vehicle gives 3; zero has no named member.
		/// </summary>
		Person = 1,
		Vehicle = 2,
		Animal = 4
	}

	/// <summary>
	/// Чувствительность оптического потока.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public enum OpticalFlowSensitivity
	{
		/// <summary>
		/// Values rise from Minimum = 0 to Maximum = 4 in declared order.
		/// </summary>
		[Description( "GUI.Tracker.PCSettingsControl.OpticalFlowSensitivityMin" )]
		Minimum,
		[Description( "GUI.Tracker.PCSettingsControl.OpticalFlowSensitivityLow" )]
		Low,
		[Description( "GUI.Tracker.PCSettingsControl.OpticalFlowSensitivityMed" )]
		Medium,
		[Description( "GUI.Tracker.PCSettingsControl.OpticalFlowSensitivityHigh" )]
		High,
		[Description( "GUI.Tracker.PCSettingsControl.OpticalFlowSensitivityMax" )]
		Maximum
	}

	/// <summary>
	/// Размещение камеры для подсчета людей.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public enum PeopleCountingCameraPlacement
	{
		/// <summary>
		/// Vertical is 0 and Angled is 1, so Vertical is the default.
		/// </summary>
		[Description( "GUI.Tracker.PCSettingsControl.CameraPlacementVertical" )]
		Vertical,
		[Description( "GUI.Tracker.PCSettingsControl.CameraPlacementAngled" )]
		Angled
	}

	/// <summary>
	/// Метод подсчета людей.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public enum PeopleCountingMethod
	{
		/// <summary>
		/// Tracking, at 0, is the value of an unset field.
		/// </summary>
		[Description( "Common.Tracker.TrackerUtils.PeopleCountingTracking" )]
		Tracking,
		[Description( "Common.Tracker.TrackerUtils.PeopleCountingOpticalFlow" )]
		OpticalFlow,
		[Description( "Common.Tracker.TrackerUtils.PeopleCountingOpticalFlowCV" )]
		OpticalFlowCV
	}

	/// <summary>
	/// Тип тревоги сопровождения.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public enum TrackingAlertType
	{
		[Description( "Common.Tracker.TrackerUtils.DescriptionLineIntersection" )]
		LineIntersection,
		[Description( "Common.Tracker.TrackerUtils.DescriptionMovingInZone" )]
		MovingInZone,
		[Description( "Common.Tracker.TrackerUtils.DescriptionLongTimeZoneMoving" )]
		LongTimeZoneMoving
	}
}
