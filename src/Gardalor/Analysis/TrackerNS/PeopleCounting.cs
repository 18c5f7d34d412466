/*
 * Defines people-counting report periods, from a minute to a month, and whether entering, exiting
 * or both are counted. Each Description holds a GUI text key, not the display text.
 */
using System;
using System.ComponentModel;

namespace Gardalor.Analysis.TrackerNS
{
	[Serializable]
	public enum PeopleCountingReportPeriodDuration
	{
		[Description("GUI.Tracker.MainWindowPC.Minute")]
		Minute = 0,
		[Description("GUI.Tracker.MainWindowPC.Hour")]
		Hour = 1,
		[Description("GUI.Tracker.MainWindowPC.Day")]
		Day = 2,
		[Description("GUI.Tracker.MainWindowPC.Week")]
		Week = 3,
		[Description("GUI.Tracker.MainWindowPC.Mounth")]
		Month = 4
	}

	[Serializable]
	public enum PeopleCountingVariant
	{
		[Description("GUI.Tracker.MainWindowPC.EnteringExiting")]
		InOut = 0,
		[Description("GUI.Tracker.MainWindowPC.Entering")]
		InOnly = 1,
		[Description("GUI.Tracker.MainWindowPC.Exiting")]
		OutOnly = 2
	}
}
