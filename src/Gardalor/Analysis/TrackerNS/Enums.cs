/*
 * Enumerations for tracker and people-counting settings: object classes, camera placement, optical
 * flow sensitivity, counting method, counter reset period, alert kinds and command kinds. Most
 * members carry a Description attribute holding a dotted key string rather than display text.
 * Enums here without explicit values number their members from zero in declaration order, so
 * inserting or reordering members shifts their numeric values.
 */
using System.ComponentModel;
using System;

#pragma warning disable 1591

namespace Gardalor.Analysis.TrackerNS {
    /// <summary>
    /// Flag values are powers of two so they combine; for example Person | Animal is 5. No member
    /// is defined for zero, so an empty set has no name.
    /// </summary>
    [Obsolete("Left for compatibility with previous versions")]
    [FlagsAttribute]
    public enum ObjectClasses {
        Person = 1,
        Vehicle = 2,
        Animal = 4,
    }

    /// <summary>
    /// Camera mounting for people counting: Vertical is 0 and Angled is 1.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public enum PeopleCountingCameraPlacement {
        [Description("GUI.Tracker.PCSettingsControl.CameraPlacementVertical")]
        Vertical,

        [Description("GUI.Tracker.PCSettingsControl.CameraPlacementAngled")]
        Angled
    }

    /// <summary>
    /// Five sensitivity steps declared from lowest to highest, Minimum being 0 and Maximum being 4.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public enum OpticalFlowSensitivity {
        [Description("GUI.Tracker.PCSettingsControl.OpticalFlowSensitivityMin")]
        Minimum,

        [Description("GUI.Tracker.PCSettingsControl.OpticalFlowSensitivityLow")]
        Low,

        [Description("GUI.Tracker.PCSettingsControl.OpticalFlowSensitivityMed")]
        Medium,

        [Description("GUI.Tracker.PCSettingsControl.OpticalFlowSensitivityHigh")]
        High,

        [Description("GUI.Tracker.PCSettingsControl.OpticalFlowSensitivityMax")]
        Maximum
    }

	/// <summary>
	/// Choice of people counting algorithm; the two optical flow variants are separate members with
	/// values 1 and 2.
	/// </summary>
	[Serializable]
    [GardalorSerializable]
    public enum PeopleCountingMethod {
        [Description("Common.Tracker.TrackerUtils.PeopleCountingTracking")]
        Tracking,
        [Description("Common.Tracker.TrackerUtils.PeopleCountingOpticalFlow")]
        OpticalFlow,
        [Description("Common.Tracker.TrackerUtils.PeopleCountingOpticalFlowCV")]
        OpticalFlowCV,
    }

    /// <summary>
    /// Unlike its neighbours, this enum has no Serializable or GardalorSerializable attribute.
    /// </summary>
    public enum CntResetPeriodType {
        /// <summary>
        /// rpNoReset is the zero value, so a field of this type that has not been assigned holds
        /// it.
        /// </summary>
        [Description("GUI.Tracker.ZeroTimeSetterPCControl.ResetPeriodNoReset")]
        rpNoReset,

        [Description("GUI.Tracker.ZeroTimeSetterPCControl.ResetPeriod12Hour")]
        rp12Hour,

        [Description("GUI.Tracker.ZeroTimeSetterPCControl.ResetPeriod1Day")]
        rp1Day,

        [Description("GUI.Tracker.ZeroTimeSetterPCControl.ResetPeriod7Day")]
        rp7Day
    }

    [Serializable]
    [GardalorSerializable]
    public enum TrackingAlertType {
        /// <summary>
        /// Serializable alert kinds; LineIntersection is the zero value.
        /// </summary>
        [Description("Common.Tracker.TrackerUtils.DescriptionLineIntersection")]
        LineIntersection,

        [Description("Common.Tracker.TrackerUtils.DescriptionMovingInZone")]
        MovingInZone,

        [Description("Common.Tracker.TrackerUtils.DescriptionLongTimeZoneMoving")]
        LongTimeZoneMoving
    }

    /// <summary>
    /// Two request kinds, one for per-channel settings and one for general settings; this enum
    /// carries no serialization attributes.
    /// </summary>
    public enum CommandType {
        GetChannelSettings,
        GetGeneralSettings
    }
}
