using System;

/// <summary>
/// Defines a prioritized client processor that runs against a remote client context.
/// </summary>
public interface IClientProcessor
{
    bool IsEnabled { get; }

    Guid Id { get; }

    int Priority { get; }

    bool IsRunning { get; }

    object Execute(IRemoteClientControl clientProcessorExecContext);
}
