using System;

/// <summary>
/// Read-only view of an active flag and the time of the last update.
/// </summary>
public interface IStatusSnapshot
{
    bool IsActive { get; }
    DateTime LastUpdated { get; }
}
