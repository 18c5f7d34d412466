/*
 * Creates Windows event log readers and checks existence: a log by name on a given computer, and
 * an event source by name.
 */
using System.Diagnostics;

/// <summary>
/// Фабрика конкретных реализаций журналов событий Windoows
/// </summary>
internal sealed class EventLogsFactory : IEventLogsFactory
{
    public IEventLogs Authenticate(string logName, string logMachineName)
    {
        return new EventLogWrapper(logName, logMachineName);
    }

    public bool IsValidPair(string logName, string computerName)
    {
        return System.Diagnostics.EventLog.Exists(logName, computerName);
    }

    public bool IsKnownUser(string source)
    {
        // SourceExists checks only the local computer.
        return System.Diagnostics.EventLog.SourceExists(source);
    }
}
