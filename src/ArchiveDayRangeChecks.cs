/*
 * Date-only checks of a requested from–to range against archive day spans. The start and end
 * checks ignore the time of day, and the gap check looks for a range lying wholly between two
 * consecutive spans.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Archiving;

static class ArchiveDayRangeChecks {
    public static bool IsOutsideArchiveDays(DateTime from, DateTime to, SequenceArchiveDays firstDays, SequenceArchiveDays lastDays) {
        var isBeforeStart = IsBeforeStartDay(from, to, firstDays);
        var isAfterEnd = IsAfterEndDay(from, to, lastDays);
        // True only when the range starts before the first span's start day and also ends after
        // the last span's end day.
        return isBeforeStart && isAfterEnd;
    }

    /// <summary>
    /// Computes exactly the same result as IsOutsideArchiveDays.
    /// </summary>
    public static bool IsOutsideArchiveRanges(DateTime from, DateTime to, SequenceArchiveDays firstDays, SequenceArchiveDays lastDays) {
        var isBeforeStart = IsBeforeStartDay(from, to, firstDays);
        var isAfterEnd = IsAfterEndDay(from, to, lastDays);
        return isBeforeStart && isAfterEnd;
    }

    public static bool HasArchiveDayGap(DateTime from, DateTime to, IReadOnlyCollection<SequenceArchiveDays> archiveDays) {
        var isRangesHavingHole = false;
        // With fewer than two spans the loop never runs and the result is false. Example: spans
        // ending at 10:00 and starting at 14:00 give true for a range of 11:00–12:00.
        for (var i = 0; i < archiveDays.Count - 1; i++) {
            var thisPart = archiveDays.ElementAt(i);
            var nextPart = archiveDays.ElementAt(i + 1);

            if (thisPart.EndDateTime < from && nextPart.StartDateTime > to) {
                isRangesHavingHole = true;
                break;
            }
        }

        return isRangesHavingHole;
    }

    public static bool IsBeforeStartDay(DateTime from, DateTime to, SequenceArchiveDays days) {
        var startTime = days.StartDateTime;
        // Example: a from of 23:00 on day 2 against a start of 01:00 on day 3 gives true.
        if (from.Date < startTime.Date) return true;
        return false;
    }

    public static bool IsAfterEndDay(DateTime from, DateTime to, SequenceArchiveDays days) {
        var endTime = days.EndDateTime;
        if (to.Date > endTime.Date) return true;
        return false;
    }
}
