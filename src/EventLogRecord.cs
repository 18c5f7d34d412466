internal sealed class EventLogRecord
{
	public System.Diagnostics.EventLogEntryType EntryType { get; set; }
	public string Source { get; set; }
	public long InstanceId { get; set; }
	public string Message { get; set; }
	public System.DateTime TimeGenerated { get; set; }
}
