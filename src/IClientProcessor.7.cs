/*
 * Client processor contract with status flags, a retry count, and an Execute method returning an
 * untyped object.
 */
using System;

public interface IClientProcessor
{
    bool IsActive { get; }

    Guid Id { get; }

    int RetryCount { get; }

    bool IsRequired { get; }

    object Execute(IRemoteClientControl clientProcessorExecContext);
}
