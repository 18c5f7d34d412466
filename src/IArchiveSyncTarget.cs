/*
 * Target that takes lists of sync items, returns the sync state at a given time, and returns a
 * snapshot.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 1591
#pragma warning disable 1591
public interface IArchiveSyncTarget
{
    void ApplyItems(List<ArchiveSyncItem> items);

    ArchiveSyncState GetItemsAt(DateTime time);

    ArchiveSyncSnapshot GetSnapshot();
}
#pragma warning restore 1591
