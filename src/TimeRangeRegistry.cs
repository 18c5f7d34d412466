/// <summary>
/// Stores recorded time ranges in insertion order, each with an id and its own copy of points. It
/// maps a time to the id of the first range that covers it. A time before the first entry's start
/// or after the last entry's end falls back to that entry's id.
/// </summary>
public class TimeRangeRegistry {
    public void AddEntry(System.Guid id, System.Collections.Generic.List<System.Windows.Point> points, System.DateTime start, System.DateTime end) {
        // Copies the list so that later changes to the caller's list do not affect the stored
        // range.
        System.Collections.Generic.List<System.Windows.Point> pointsCopy = new System.Collections.Generic.List<System.Windows.Point>();
        
        foreach (System.Windows.Point point in points) {
            pointsCopy.Add(new System.Windows.Point(point.X, point.Y));
        }

        RecordedRange range = new RecordedRange(id, start, end, pointsCopy);
        _entries.Add(range);
    }

    /// <summary>
    /// Returns the live list, so callers can add to or remove from the registry's entries directly.
    /// </summary>
    public System.Collections.Generic.List<RecordedRange> Entries { get { return _entries; } }

    public System.Guid FindIdForTime(System.DateTime time) {
        // With overlapping ranges, the first one added wins; both bounds are inclusive.
        for (int index = 0; index < _entries.Count; index++) {
            RecordedRange range = _entries[index];
            if ((time >= range.StartTime) &&
                (time <= range.EndTime)) {
                return range.Id;
            }
        }
        // The fallbacks use insertion order, not sorted order. With 10:00–11:00 and 12:00–13:00, a
        // time of 09:00 gives the first id and 14:00 gives the last id.
        if (_entries.Count > 0) {
            if (time < _entries[0].StartTime) {
                return _entries[0].Id;
            }
            if (time > _entries[_entries.Count - 1].EndTime) {
                return _entries[_entries.Count - 1].Id;
            }
        }
        // Returned when no range covers the time and neither fallback applies, e.g. an empty
        // registry or 11:30 in the example above.
        return new System.Guid("00000000-0000-0000-0000-000000000000");
    }

    private System.Collections.Generic.List<RecordedRange> _entries = new System.Collections.Generic.List<RecordedRange>();
}
