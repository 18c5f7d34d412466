using System.Collections.Generic;

/// <summary>
/// One Windows event log, read as a snapshot of its entries.
/// </summary>
internal interface IEventLogs
{
    IReadOnlyCollection<EventLogEntryRecord> Entries { get; }
}
