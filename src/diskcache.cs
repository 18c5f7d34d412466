/*
 * Answers summary queries over an in-memory list of archive item descriptions. It filters by
 * archive and media type or by content id, and reports earliest creation and latest modification
 * times, total size and the distinct media keys. The catalog keeps a reference to the list given
 * to its constructor, so later changes to that list show up in every query. Time queries return
 * null when nothing matches, rather than letting Min or Max throw on an empty sequence.
 */
using Gardalor.NewArchive;
using System;
using System.Collections.Generic;
using System.Linq;

public class ArchiveItem
{
    public readonly ArchiveMediaKey MediaKey;
    public readonly int Index;
    public readonly DateTime Created;
    public readonly DateTime Modified;
    public readonly long Size;
    public readonly double Quality;

    public ArchiveItem(ArchiveMediaKey mediaKey, int index, DateTime created, DateTime modified, long size, double quality)
    {
        MediaKey = mediaKey;
        Index = index;
        Created = created;
        Modified = modified;
        Size = size;
        Quality = quality;
    }
}

public class ArchiveCatalog
{
    private readonly List<ArchiveItem> m_items;

    public ArchiveCatalog(List<ArchiveItem> items)
    {
        m_items = items;
    }

    public IEnumerable<ArchiveItem> GetItems()
    {
        return m_items;
    }

    /// <summary>
    /// Lazily yields, in list order, the items whose key matches both the archive type and the
    /// media type.
    /// </summary>
    public IEnumerable<ArchiveItem> GetItems(ArchiveTypes archiveType, MediaTypes desiredMediaType)
    {
        foreach (var i in m_items)
        {
            var mediaKey = i.MediaKey;
            if (mediaKey.ArchiveType != archiveType || mediaKey.MediaType != desiredMediaType)
                continue;
            yield return i;
        }
    }

    public DateTime? EarliestCreated(List<Guid> sourceIdList)
    {
        var items = GetFilteredItems(sourceIdList);
        if (!items.Any())
            return null;

        return (from info in items
                select info.Created).Min();
    }

    public DateTime? EarliestCreated()
    {
        if (!m_items.Any())
            return null;

        return (from info in m_items
                select info.Created).Min();
    }

    public DateTime? LatestModified()
    {
        if (!m_items.Any())
            return null;

        return (from info in m_items
                select info.Modified).Max();
    }

    /// <summary>
    /// Combines the type filter with an exact content id match and returns null when no item
    /// remains.
    /// </summary>
    public DateTime? EarliestCreated(Guid sourceId, ArchiveTypes archiveType, MediaTypes mediaType)
    {
        var items = (from info in GetItems(archiveType, mediaType)
                     where info.MediaKey.ContentId == sourceId
                     select info).ToList();
        if (!items.Any())
            return null;

        return (from info in items
                select info.Created).Min();
    }

    public DateTime? LatestModified(Guid sourceId, ArchiveTypes archiveType, MediaTypes mediaType)
    {
        var items = (from info in GetItems(archiveType, mediaType)
                     where info.MediaKey.ContentId == sourceId
                     select info).ToList();
        if (!items.Any())
            return null;

        return (from info in items
                select info.Modified).Max();
    }

    public long GetTotalSize(List<Guid> sourceIdList)
    {
        var items = GetFilteredItems(sourceIdList);
        // An empty match gives 0, the same result Sum gives over nothing.
        if (!items.Any())
            return 0;

        return (from info in items
                select info.Size).Sum();
    }

    /// <summary>
    /// Uses List.Contains, so duplicates are judged by ArchiveMediaKey equality. The first-seen
    /// order is kept, and the cost grows quadratically with the item count.
    /// </summary>
    public List<ArchiveMediaKey> GetDistinctSources()
    {
        var set = GetItems();
        var r = new List<ArchiveMediaKey>();
        foreach (var info in set)
        {
            var mediaKey = info.MediaKey;
            if (!r.Contains(mediaKey))
                r.Add(mediaKey);
        }

        return r;
    }

    /// <summary>
    /// Returns a materialized list, so callers can test Any and then aggregate without running the
    /// filter again.
    /// </summary>
    private List<ArchiveItem> GetFilteredItems(List<Guid> sourceIdList)
    {
        var r = (from info in m_items
                 where sourceIdList.Contains(info.MediaKey.ContentId)
                 select info).ToList();

        return r;
    }
}
