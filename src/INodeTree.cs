/*
 * Holds ArchiveInterval items that can be added, removed, found by a point in time, or all
 * enumerated.
 */
using Gardalor.NewArchive;
using System;
using System.Collections.Generic;

public interface INodeTree
{
    ArchiveInterval Add(ArchiveInterval config);
    ArchiveInterval Remove(ArchiveInterval config);
    ArchiveInterval FindByTime(DateTime time);
    IEnumerable<ArchiveInterval> GetAll();
}
