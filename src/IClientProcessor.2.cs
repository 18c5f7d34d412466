/*
 * Processor with an id, a priority and visibility and auth flags that executes against a client
 * context and returns an object.
 */
using System;

public interface IClientProcessor
{
    bool IsVisible { get; }
    Guid Id { get; }
    int Priority { get; }
    bool RequiresAuth { get; }
    object Execute(IClientProcessorExecContext clientProcessorExecContext);
}
