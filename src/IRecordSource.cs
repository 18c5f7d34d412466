using System;
using System.Collections.Generic;

public interface IRecordSource
{
    TrackedItem FindRecord(TrackedItem item);

    TrackedItem AddRecord(TrackedItem item);

    TrackedItem FindRecordByTime(DateTime time);

    IEnumerable<TrackedItem> EnumerateRecords();
}
