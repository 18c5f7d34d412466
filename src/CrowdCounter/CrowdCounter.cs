/*
 * Defines per-zone crowd count data with a rectangle, counts and name, plus the counter modes.
 */
using System;
using System.Windows;

namespace CrowdCounter
{
	[Serializable]
	public struct CrowdCountZoneData
	{
		public Rect ZoneRect;
		public int Cnt;
		public int MaxCnt;
		public int MedCnt;
		public string Name;
	}

	public enum CrowdCounterMode
	{
		Nothing = 0,
		Crowd = 1,
		Queue = 2
	}
}
