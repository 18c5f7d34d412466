/*
 * Describes an executable unit: its id, priority, enabled flag, and whether it needs a client.
 */
using System;

public interface IClientProcessor
{
    bool IsEnabled { get; }
    Guid Id { get; }
    int Priority { get; }
    bool RequiresClient { get; }
    object Execute(IMonitoringClient clientProcessorExecContext);
}
