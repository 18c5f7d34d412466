/*
 * Turns an archive item whose frame bundles a chain of dependent raw frames into one request per
 * raw frame, into a single item for the newest raw frame, or into one frame rebuilt from earlier
 * storage entries. All three methods return copies of items that FrameFilter.IsOutOfSync flags.
 * The first two methods also return copies of items holding only one raw frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;

static class FrameDependencyExpander
{
    /// <summary>
    /// Each produced item wraps one raw frame under the original request id and frame type. Its
    /// link is keyed by that frame's timestamp and carries no physical link.
    /// </summary>
    public static List<ArchiveFrameItem> ExpandToDependencyRequests(ArchiveFrameItem rawFrame)
    {
        if (FrameFilter.IsOutOfSync(rawFrame))
            return new List<ArchiveFrameItem> { rawFrame.GetCopy() };

        var length = rawFrame.frame.FrameWithDepends.Length;
        if (length == 1)
            return new List<ArchiveFrameItem> { rawFrame.GetCopy() };

        var frame = rawFrame.frame;
        var chanId = frame.SrcId;
        var res = new List<ArchiveFrameItem>(length);
        var f = frame.FrameWithDepends;
        for (int i = 0; i < length; i++)
        {
            FrameRef frameRef = new FrameRef(f[i], chanId);
            FrameLink fl = new FrameLink(chanId, f[i].TimeStamp, null);
            res.Add(new ArchiveFrameItem(rawFrame.reqId, rawFrame.frameType, frameRef, fl, null));
        }

        return res;
    }

    public static ArchiveFrameItem ResolveLatestDependency(ArchiveFrameItem rawFrame)
    {
        if (FrameFilter.IsOutOfSync(rawFrame))
            return rawFrame.GetCopy();

        var f = rawFrame.frame.FrameWithDepends;
        if (f.Length == 1)
            return rawFrame.GetCopy();

        var chanId = rawFrame.frame.SrcId;
        // Last() throws on an empty array; a single-element array never reaches here because the
        // length check above returns first.
        var frame = f.Last();

        FrameRef frameRef = new FrameRef(frame, chanId);
        // Unlike the expansion above, this keeps the original physical link and the phase-two
        // search flag.
        FrameLink fl = new FrameLink(chanId, frame.TimeStamp, rawFrame.physLink.physicLink);

        return new ArchiveFrameItem(rawFrame.reqId, rawFrame.frameType, frameRef, fl, rawFrame.SeachPhaseTwoComplete);
    }

    /// <summary>
    /// Пытается склеить распадающиеся кадры.
    /// 
    /// Для этого собираются кадры начиная с последнего полного кадра-изображения
    /// перед указанной позицией и до неё самой.
    /// </summary>
    public static ArchiveFrameItem RecoverDependencyRange(int index, IReadOnlyList<ArchiveFrameItem> storage)
    {
        try
        {
            int i = index;
            if (FrameFilter.IsOutOfSync(storage[i]))
                return storage[i].GetCopy();

            if (storage[i].frame.IsCompleteFrameRef())
                return storage[i].GetCopy();

            // Walks back to the nearest picture with a complete frame ref, stopping at 0 if none
            // exists. For example, index 5 with such a picture at 2 gives the range 2..5.
            while (i != 0 &&
                   !(storage[i].frameType == FrameTypes.Picture &&
                     storage[i].frame != null &&
                     storage[i].frame.IsCompleteFrameRef()))
                i--;

            var rf = storage[index];


            var tmp = new List<RawFrameWrapper>();
            for (int j = i; j <= index; j++)
            {
                // Only picture items with a frame contribute; others inside the range are skipped,
                // so the rebuilt frame holds the dependencies of pictures from i to index, oldest
                // first.
                if(storage[j].frameType != FrameTypes.Picture || storage[j].frame == null)
                    continue;

                tmp.AddRange(storage[j].frame.FrameWithDepends);
            }

            var f = new FrameRef(tmp.ToArray(), rf.frame.SrcId);

            // Only the frame is replaced; request id, type, physical link and flag come from the
            // item at index.
            return new ArchiveFrameItem(rf.reqId, rf.frameType, f, rf.physLink, rf.SeachPhaseTwoComplete);
        }
        catch (Exception ex)
        {
            // Any exception, such as an index outside storage, is logged and yields null.
            LogHost.LogException(ex, $"error was occured while recovering dependencies, index: {index}, storage count: {storage.Count}");
        }

        return null;
    }
}
