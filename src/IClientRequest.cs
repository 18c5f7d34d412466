/*
 * Client request with an id, a priority and enabled and exclusive flags, executed against a remote
 * client control.
 */
using System;

public interface IClientRequest
{
    bool IsEnabled { get; }

    Guid Id { get; }

    int Priority { get; }

    bool IsExclusive { get; }

    object Execute(IRemoteClientControl clientProcessorExecContext);
}
