/*
 * Stores a list of frame infos, returns the record at a given UTC time, and exposes the registered
 * time ranges.
 */
#region

using System;
using System.Collections.Generic;
using Gardalor.Archiving;

#endregion

public interface IRecordSink
{
    void SaveRecords(List<IFrameInfo2> timelines);
    RecordInfo GetRecordAt(DateTime dateTimeUtc);
    TimeRangeRegistry GetTimeRanges();
}
