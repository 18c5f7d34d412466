/*
 * Read-only key-frame flag paired with a DateTime timestamp.
 */
using System;

public interface ITimestampedStatus
{
    bool IsKeyFrame { get; }
    DateTime Timestamp { get; }
}
