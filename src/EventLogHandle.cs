/*
 * Wraps a Windows event log, chosen by log name and machine, and exposes its entries as plain
 * records.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

internal sealed class WindowsEventLogReader : FoundChannel
{
	private readonly EventLog _eventsLog;

	public WindowsEventLogReader(string source, string machineName)
	{
		_eventsLog = new EventLog
		{
			Log = source,
			MachineName = machineName
		};
	}

	/// <summary>
	/// Each read enumerates the whole log and copies every entry into a new list, so the result is
	/// a snapshot that later writes to the log do not change.
	/// </summary>
	public IReadOnlyCollection<EventLogRecord> Entries
	{
		get
		{
			return _eventsLog.Entries.Cast<EventLogEntry>().Select(entry => new EventLogRecord()
			{
				EntryType = entry.EntryType,
				InstanceId = entry.InstanceId,
				Message = entry.Message,
				Source = entry.Source,
				TimeGenerated = entry.TimeGenerated
			}).ToList();
		}
	}
}

internal sealed class EventLogRecord
{
	public System.Diagnostics.EventLogEntryType EntryType { get; set; }
	public string Source { get; set; }
	public long InstanceId { get; set; }
	public string Message { get; set; }
	public System.DateTime TimeGenerated { get; set; }
}
