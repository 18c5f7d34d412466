/*
 * Reports whether something is active and when it was last updated.
 */
using System;

public interface IStatusTimestamp
{
    bool IsActive { get; }
    DateTime LastUpdated { get; }
}
