/*
 * A command with an id and a priority, executed against a remote client control.
 */
using System;

public interface IClientCommand
{
    bool IsAsync { get; }

    Guid Id { get; }

    int Priority { get; }

    bool RequiresConnection { get; }

    object Execute(IRemoteClientControl clientProcessorExecContext);
}
