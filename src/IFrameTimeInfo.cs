/*
 * Reports whether something has completed and when it started.
 */
using System;

#pragma warning disable 1591
#pragma warning disable 1591
public interface IFrameTimeInfo
{
    bool IsCompleted { get; }

    DateTime StartedAt { get; }
}
#pragma warning restore 1591
