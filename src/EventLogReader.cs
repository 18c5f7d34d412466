using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

/// <summary>
/// Событие журанала событий Windows
/// </summary>
internal sealed class EventLogEntryRecord
{
    /// <summary>
    /// Тип (Error, Information, FailureAudit, Warning)
    /// </summary>
    public EventLogEntryType EntryType { get; set; }

    /// <summary>
    /// Имя источника события
    /// </summary>
    public string Source { get; set; }

    /// <summary>
    /// Идентифкатор
    /// </summary>
    public long InstanceId { get; set; }

    /// <summary>
    /// Сообщение
    /// </summary>
    public string Message { get; set; }

    public DateTime TimeGenerated { get; set; }
}

/// <summary>
/// Читалка журнала событий Windows
/// </summary>
internal sealed class EventLogWrapper : IEventLogs
{
    private readonly EventLog _eventLog;

    /// <summary>
    /// The EventLog is created but not opened here, so a bad log or machine name shows up only when
    /// entries are read.
    /// </summary>
    public EventLogWrapper(string logName, string computerName)
    {
        _eventLog = new EventLog
        {
            Log = logName,
            MachineName = computerName
        };
    }

    /// <summary>
    /// Every read makes a new snapshot of the whole log, which is costly for large logs.
    /// </summary>
    public IReadOnlyCollection<EventLogEntryRecord> Entries
    {
        get
        {
            // Message is resolved from the source's message resources, which can be slow or fail
            // for remote machines.
            return _eventLog.Entries
                .Cast<EventLogEntry>()
                .Select(entry => new EventLogEntryRecord
                {
                    EntryType = entry.EntryType,
                    InstanceId = entry.InstanceId,
                    Message = entry.Message,
                    Source = entry.Source,
                    TimeGenerated = entry.TimeGenerated,
                })
                .ToList();
        }
    }
}
