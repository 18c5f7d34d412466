/*
 * Defines a serializable raw event that records a motion-object GUID together with an integer
 * search index. It is saved in raw-event mode under the key "mobjectindexes" with uncontrolled
 * generation frequency.
 */
using System;


namespace Gardalor.RealTimeFrameProviding
{
	[Serializable]
	[EventSaveable(EventSaveMode.RawEvent, "mobjectindexes", EventGenerationFrequency.Uncontrolled)]
	[System.Runtime.InteropServices.Guid("1DDCBC72-4353-42BA-A4FA-C67C55139829")]
	// ReSharper disable once InconsistentNaming
	public class MotionObjectIndexesEvent: RawEvent
	{
		[EventFieldSaveableOrScenariesUsable(0, false)]
		public Guid Moid;

		[EventFieldLocalizedName("Common.Archiving.ArchiveEvents.MotionObjectsEventData")]
		[EventFieldSaveableOrScenariesUsable(1, true)]
		public Int32 SearchIndex;

		/// <summary>
		/// Sets the inherited event time and comment along with both payload fields, without
		/// validating any argument.
		/// </summary>
		public MotionObjectIndexesEvent(DateTime timestmp, String comment, Guid moid, int searchIndex)
		{
			EventTime = timestmp;
			Comment = comment;
			Moid = moid;
			SearchIndex = searchIndex;
		}
	}
}
