/*
 * Internal store of TrackedItem records; records can be found by item or by time, added, and
 * enumerated.
 */
using System;
using System.Collections.Generic;

internal interface IRecordSource
{
    TrackedItem FindRecord(TrackedItem item);

    TrackedItem AddRecord(TrackedItem item);

    TrackedItem FindRecordByTime(DateTime time);

    IEnumerable<TrackedItem> EnumerateRecords();
}
