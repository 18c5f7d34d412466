/*
 * Work item run against a remote monitor client, with an id, a priority, a background flag and an
 * auth flag.
 */
using System;

public interface IClientProcessor
{
    bool RequiresAuth { get; }
    Guid Id { get; }
    int Priority { get; }
    bool IsBackground { get; }

    object Execute(IRemoteMonitorClient clientProcessorExecContext);
}
