/*
 * Holds an operation's result: completion and cancel flags, and any error.
 */
using System;

public class OperationOutcome
{
    public bool IsCompleted { get; set; }

    public bool IsCanceled { get; set; }

    public Exception Error { get; set; }
}
