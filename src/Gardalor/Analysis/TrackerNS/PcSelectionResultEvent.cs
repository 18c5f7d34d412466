// ReSharper disable InconsistentNaming

using System;
using System.Runtime.InteropServices;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Analysis.TrackerNS
{
	/// <summary>
	/// Its four long fields match, in order, the four columns of RequestHelper.RawSelectPattern:
	/// the time bucket index, MAX(INCOUNT), MAX(OUTCOUNT) and MAX(TIMESTMP).
	/// </summary>
	[Serializable]
	// ReSharper disable once ClassNeverInstantiated.Global
	[GardalorSerializable]
	[Guid("3DCFE332-93A3-274B-8AA3-495533F71432")]
	public class PcSelectionResultEvent : RawEvent
	{
		[EventFieldSaveableOrScenariesUsable(0, false)] public long DeltaTicks;
		[EventFieldSaveableOrScenariesUsable(1, false)] public long InCount;
		[EventFieldSaveableOrScenariesUsable(2, false)] public long OutCount;
		[EventFieldSaveableOrScenariesUsable(3, false)] public long MaxTime;
	}
}
