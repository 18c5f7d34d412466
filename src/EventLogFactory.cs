/*
 * Creates Windows event log readers and checks log and source existence through
 * System.Diagnostics.EventLog.
 */
using System.Diagnostics;

internal sealed class EventLogFactory : IStreamFinder
{
	public FoundChannel Find(string source, string machineName)
	{
		return new WindowsEventLogReader(source, machineName);
	}

	public bool Exists(string source, string machineName)
	{
		return EventLog.Exists(source, machineName);
	}

	public bool IsValid(string source)
	{
		return EventLog.SourceExists(source);
	}
}
