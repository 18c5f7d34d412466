/*
 * Processor contract with an enable flag, Id, priority and auth requirement, run against a
 * ClientProcessorExecContext.
 */
using System;

public interface IClientProcessor
{
    bool IsEnabled { get; }
    Guid Id { get; }
    int Priority { get; }
    bool RequiresAuth { get; }

    object Execute(ClientProcessorExecContext clientProcessorExecContext);
}
