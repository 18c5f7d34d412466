/*
 * Task run against a remote client control, with an id, a priority, required and cancellable
 * flags, and an untyped result.
 */
using System;

public interface IClientIntegrationTask
{
    bool IsRequired { get; }

    Guid Id { get; }

    int Priority { get; }

    bool IsCancellable { get; }

    object Execute(IRemoteClientControl gardalorClientIntegration);
}
