/*
 * Reports whether an archive has data and when it was last updated.
 */
using System;

public interface IArchiveTimeInfo
{
    bool HasData { get; }

    DateTime LastUpdated { get; }
}
