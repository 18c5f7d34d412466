/*
 * Answers time-range, size and source queries over a list of archive entries passed in at
 * construction. The overloads narrow the entries by source ids, or by archive type, media type and
 * source id, and then take the earliest start, latest end or byte sum. When nothing matches, the
 * time queries return null and the size query returns zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.NewArchive;

public class ArchiveCatalog
{
	/// <summary>
	/// This holds the caller's list itself rather than a copy, so later changes to that list show
	/// up in every query.
	/// </summary>
	private readonly List<ArchiveEntry> m_NonactualRecords;

	public ArchiveCatalog(List<ArchiveEntry> nonactualRecords)
	{
		m_NonactualRecords = nonactualRecords;
	}

	public IEnumerable<ArchiveEntry> GetEntries()
	{
		return m_NonactualRecords;
	}

	/// <summary>
	/// Entries are yielded lazily and must match both the archive type and the media type.
	/// </summary>
	public IEnumerable<ArchiveEntry> GetEntries(ArchiveTypes archiveType, MediaTypes mediaType)
	{
		foreach (var record in m_NonactualRecords)
		{
			if (record.Source.ArchiveType == archiveType && record.Source.MediaType == mediaType)
				yield return record;
		}
	}

	public DateTime? GetEarliestStartUtc(List<Guid> sourceIds)
	{
		var filtered = Filter(sourceIds);
		// Any is checked first because Min over an empty DateTime sequence throws, so ids that
		// match no entry give null.
		return filtered.Any()
				   ? filtered.Min(info => info.StartTimeUtc)
				   : new DateTime?();
	}

	public DateTime? GetEarliestStartUtc()
	{
		return m_NonactualRecords.Any()
				   ? m_NonactualRecords.Min(info => info.StartTimeUtc)
				   : new DateTime?();
	}

	public DateTime? GetLatestEndUtc()
	{
		return m_NonactualRecords.Any()
				   ? m_NonactualRecords.Max(info => info.EndTimeUtc)
				   : new DateTime?();
	}

	public DateTime? GetEarliestStartUtc(Guid videoSourceId, ArchiveTypes archiveType, MediaTypes mediaType)
	{
		// ToList walks the lazy GetEntries sequence once, so Any and Min do not each scan the
		// records again.
		var res = GetEntries(archiveType, mediaType).Where(info => info.Source.Id == videoSourceId).ToList();
		return res.Any() ? res.Min(info => info.StartTimeUtc) : new DateTime?();
	}

	public DateTime? GetLatestEndUtc(Guid videoSourceId, ArchiveTypes archiveType, MediaTypes mediaType)
	{
		var res = GetEntries(archiveType, mediaType).Where(info => info.Source.Id == videoSourceId).ToList();
		return res.Any() ? res.Max(info => info.EndTimeUtc) : new DateTime?();
	}

	public long GetTotalSize(List<Guid> sourceIds)
	{
		var filtered = Filter(sourceIds);
		// For byte counts 100 and 250 this returns 350.
		return filtered.Any()
				   ? filtered.Sum(info => info.ByteCount)
				   : 0L;
	}

    public List<ArchiveIdentity> GetDistinctSources()
    {
        var e = GetEntries();
        var list = new List<ArchiveIdentity>();
        foreach (var record in e)
        {
            var source = record.Source;
            // Duplicates are judged by ArchiveIdentity's Equals, and each source keeps the place
            // where it first appears.
            if (!list.Contains(source))
                list.Add(source);
        }
        return list;
	}

	private List<ArchiveEntry> Filter(List<Guid> ids)
	{
		return m_NonactualRecords.Where(info => ids.Contains(info.Source.Id)).ToList();
	}
}
