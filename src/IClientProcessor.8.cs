/*
 * Contract for an identified, prioritized processor that may be exclusive and runs against an
 * IRemoteMonitor.
 */
using System;

public interface IClientProcessor
{
    bool IsAvailable { get; }

    Guid Id { get; }

    int Priority { get; }

    bool IsExclusive { get; }

    object Execute(IRemoteMonitor clientProcessorExecContext);
}
