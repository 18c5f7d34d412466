/*
 * Stores archive entries: insert, update, look up one by date, and enumerate all. Insert and
 * Update each return an ArchiveEntry.
 */
using System;
using System.Collections.Generic;

public interface IEntityRepository
{
    ArchiveEntry Insert(ArchiveEntry entry);

    ArchiveEntry Update(ArchiveEntry entry);

    ArchiveEntry FindByDate(DateTime date);

    IEnumerable<ArchiveEntry> GetAll();
}
