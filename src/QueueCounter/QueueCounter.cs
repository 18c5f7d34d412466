/*
 * Defines queue-counter data: detected quadrilaterals in integer and float coordinates, per-zone
 * counts, and zone numbers with their counts.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace QueueCounter
{
	[Serializable]
	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	public struct DetectionResult
	{
		public int LeftTopX;
		public int LeftTopY;
		public int LeftBottomX;
		public int LeftBottomY;
		public int RightBottomX;
		public int RightBottomY;
		public int RightTopX;
		public int RightTopY;
	}

	[Serializable]
	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	public struct DetectionResultFloat
	{
		public float LeftTopX;
		public float LeftTopY;
		public float LeftBottomX;
		public float LeftBottomY;
		public float RightBottomX;
		public float RightBottomY;
		public float RightTopX;
		public float RightTopY;
	}

	[Serializable]
	public struct QueueCountZoneData
	{
		public Rect ZoneRect;
		public int Cnt;
		public int MaxCnt;
		public int MedCnt;
		public string Name;
	}

	[Serializable]
	public struct QueueZone
	{
		public int ZoneNumber;
		public int Count;
	}
}
