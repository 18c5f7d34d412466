/*
 * Keeps a growing, self-trimming window of archive frames ordered by timestamp in one direction,
 * with a cursor (curIndex) for playback. AddFrame finds where an incoming frame belongs by time,
 * drops everything from that point on, appends, then trims the front and may raise capacity from
 * repeat statistics. Readers get copies from CreateTypedCopy while the stored frames stay owned
 * here and are disposed when removed or cleared. Callers move the cursor with TrySeekTimestamp and
 * TryMoveNext and use IsCloseToEnd and HasEnoughFrames to decide when more frames are needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Gardalor;
using Gardalor.RealTimeFrameProviding;

internal class ArchiveFramesStorage : IDisposable
{
    /// <summary>
    /// Starting soft capacity; storageSizeAdapted begins here and is only ever raised.
    /// </summary>
    public const int DefaultBufferCapacity = 300;       // storage size
    /// <summary>
    /// Trimming is skipped while the cursor is at or below this index, and it is also the lowest
    /// index scanned for a cut point.
    /// </summary>
    public const int CleanupMargin = 15;                // remove from start of container

    /// <summary>
    /// Set to -1 by ClearFrames, which means it sits before the first frame, so GetCurrentFrame
    /// throws until it is moved.
    /// </summary>
    private int curIndex;                               // current storage index
    /// <summary>
    /// When false, _compare flips every time comparison, so storage is expected in descending time.
    /// </summary>
    private readonly bool forward;
    private readonly List<FrameRequestDataWithLink> storage = new List<FrameRequestDataWithLink>(DefaultBufferCapacity);
    private int storageSizeAdapted = DefaultBufferCapacity;
    private readonly int remFromEdgeOffset = CleanupMargin;
    /// <summary>
    /// Observes each stored frame, and its RepeatCount drives _adaptStrgSize.
    /// </summary>
    private readonly FrameRepeatCounter statisticCalculator = new FrameRepeatCounter();

    #region public properties
    /// <summary>
    /// Scans from the end, so it returns a copy of the newest picture-type frame, or null if there
    /// is none.
    /// </summary>
    public FrameRequestDataWithLink LastPicture { get { return storage.AsEnumerable().Reverse().FirstOrDefault(frame => frame.FrameType == FrameTypes.Picture)?.CreateTypedCopy(); } }
    public bool IsForward { get { return forward; } }
    /// <summary>
    /// Lazy: each enumeration makes fresh copies, and changing storage mid-enumeration makes the
    /// List enumerator throw.
    /// </summary>
    public IEnumerable<FrameRequestDataWithLink> FrameSequence
    {
        get
        {
            foreach (FrameRequestDataWithLink frame in storage)
                yield return frame.CreateTypedCopy();
        }
    }
    #endregion

    #region public methods
    public ArchiveFramesStorage(bool forward)
    {
        this.forward = forward;
    }
    public bool HasFrames()
    {
        return storage.Any();
    }
    /// <summary>
    /// Succeeds only if the target lies between the first frame and the last usable picture in
    /// direction order. For example, in reverse with a first frame at 10:00:05, an end at 10:00:00
    /// and a target of 10:00:03, both comparisons are negated to -1, so the target fits.
    /// </summary>
    public bool TrySeekTimestamp(DateTime targetTime)
    {
        if (!storage.Any())
            return false;

        int start = 0;
        if (FrameExtensions.IsCompleteOrNoFrame(storage[start]))
            return false;

        int end = _fromIdxBck2PictureIdx(storage.Count - 1);
        if (end < 0)
            return false;

        DateTime startTime = storage[start].Link.timestmp;
        DateTime endTime = storage[end].Link.timestmp;
        bool fits = (_compare(startTime, targetTime) <= 0) && (!(_compare(targetTime, endTime) > 0));

        // The cursor lands on the picture nearest in absolute time, which may be before or after
        // the target.
        if(fits) curIndex = _getIdx(targetTime);

        return fits;
    }
    public bool TryMoveNext()
    {
        bool canMove = storage.Any() && curIndex < storage.Count - 1;
        if (canMove)
            curIndex++;

        return canMove;
    }
    public bool HasNextFrame()
    {
        return (storage.Any() && curIndex < storage.Count - 1);
    }
    /// <summary>
    /// Peeks without moving the cursor.
    /// </summary>
    public FrameRequestDataWithLink GetNextFrame()
    {
        if (!HasNextFrame())
        {
            LogHost.LogError("error occurred while picking next frame");
            return null;
        }
        int next = curIndex + 1;
        return storage[next]?.CreateTypedCopy();
    }
    public FrameRequestDataWithLink GetCurrentFrame()
    {
        if (curIndex >= storage.Count || curIndex < 0 || storage.Count == 0)
            throw new IndexOutOfRangeException(string.Format("error occurred while get current frame: storage index = {0}, buffer count = {1}.", curIndex, storage.Count));
        return storage[curIndex]?.CreateTypedCopy();
    }
    /// <summary>
    /// A flagged input, or one with no match, gets a copy of itself back; otherwise the rebuilt
    /// frame is copied and the temporary is disposed by using.
    /// </summary>
    public FrameRequestDataWithLink GetClosestFrame(FrameRequestDataWithLink frame)
    {
        if (FrameExtensions.IsCompleteOrNoFrame(frame))
            return frame.CreateTypedCopy();

        int idx = _idxByFrameOrLastPicture(frame);
        if (idx < 0)
            return frame.CreateTypedCopy();

        using (FrameRequestDataWithLink resFrm = FrameDependencyBuilder.RecoverDependencies(idx, storage))
        {
            if (resFrm == null)
                return frame.CreateTypedCopy();
            return resFrm.CreateTypedCopy();
        }
    }
    public void ClearFrames()
    {
        curIndex = -1;
        for (int i = 0; i < storage.Count; i++)
            storage[i].Dispose();
        storage.Clear();
    }
    public void Cleanup()
    {
        _move2Start();
    }
    /// <summary>
    /// An empty storage is seeded with the split dependency list; later calls store only the last
    /// dependency. Exceptions are logged and swallowed, so a failed insert leaves storage partly
    /// updated.
    /// </summary>
    public void AddFrame(FrameRequestDataWithLink frame)
    {
        try
        {
            List<FrameRequestDataWithLink> frames;
            if (!storage.Any())
                frames = FrameDependencyBuilder.SplitDependencies(frame);
            else
            {
                frames = new List<FrameRequestDataWithLink>();
                frames.Add(FrameDependencyBuilder.TakeLastDependency(frame));
            }

            int idx = 0;
            if (frames.Any())
                idx = _idxByFrameOrLastPicture(frames[0]);

            // An index below Count means the new frame replaces the tail from that point.
            if (idx != storage.Count)
                _remove(idx, storage.Count - idx);

            // Only the seeding branch yields more than one frame, so the cursor points at the
            // second-to-last; with 4 frames curIndex becomes 2, leaving one next frame.
            if (frames.Count > 1)
                curIndex = frames.Count - 2;

            foreach (FrameRequestDataWithLink f in frames)
            {
                storage.Add(f);
                statisticCalculator.Observe(f);
            }

            _move2Start();
            _adaptStrgSize();
        }
        catch (Exception e)
        {
            LogHost.LogException(e, string.Format("Exception was throwed while inserting in to archive frames storage: cur index: {0}, frames count: {1}", curIndex, storage.Count));
        }
    }
    /// <summary>
    /// With capacity 300, 250 frames and the cursor at 160, 90 remain, which is below 100, so this
    /// returns true.
    /// </summary>
    public bool IsCloseToEnd()
    {
        if (!storage.Any())
            return true;

        if (curIndex >= storage.Count)
            throw new IndexOutOfRangeException(string.Format("IsCloseToEnd: {0} | {1} ", curIndex, storage.Count));

        return storage.Count - curIndex < storageSizeAdapted / 3;
    }
    /// <summary>
    /// A flagged frame at the cursor or at the end counts as enough, and the threshold is 3000 ms.
    /// </summary>
    public bool HasEnoughFrames()
    {
        if (_endAchieved()) return true;
        return _curDurationMs() > 3000;
    }
    public bool HasNonPositiveGap()
    {
        if (_endAchieved()) return false;
        return _curDurationMs() <= 0;
    }
    #endregion private methods

    public void Dispose()
    {
        ClearFrames();
    }

    /// <summary>
    /// Measures the absolute time span from the cursor frame to the last usable picture, so
    /// direction does not matter. It returns 0 when there is no span and -1 when either endpoint is
    /// flagged.
    /// </summary>
    private int _curDurationMs()
    {
        if (!storage.Any())
            return 0;
        if (curIndex >= storage.Count)
            return 0;
        int start = curIndex >= 0 ? curIndex : 0;

        int end = _fromIdxBck2PictureIdx(storage.Count - 1);
        if (end < 1)
            return 0;

        DateTime startTime;
        TimeSpan duration;
        using (FrameRequestDataWithLink first = storage[start].CreateTypedCopy())
            using (FrameRequestDataWithLink last = storage[end].CreateTypedCopy())
            {
                if (FrameExtensions.IsCompleteOrNoFrame(first) || FrameExtensions.IsCompleteOrNoFrame(last))
                    return -1;
                startTime = first.Link.timestmp;
                duration = last.Link.timestmp - startTime;
                duration = duration.Duration();
            }

        return (int)duration.TotalMilliseconds;
    }
    /// <summary>
    /// True when the frame at the cursor or the very last stored frame is flagged.
    /// </summary>
    private bool _endAchieved()
    {
        if (!storage.Any())
            return false;
        if (curIndex >= storage.Count)
            return false;
        int start = curIndex >= 0 ? curIndex : 0;

        bool hasFrames;
        using (FrameRequestDataWithLink first = storage[start].CreateTypedCopy())
            using (FrameRequestDataWithLink last = storage[storage.Count - 1].CreateTypedCopy())
                hasFrames = FrameExtensions.IsCompleteOrNoFrame(first) || FrameExtensions.IsCompleteOrNoFrame(last);
        return hasFrames;
    }

    /// <summary>
    /// Below 350 the count is doubled, otherwise it is multiplied by 1.2 and truncated: 200 gives
    /// 400, which replaces 300, and 500 gives 600.
    /// </summary>
    private void _adaptStrgSize()
    {
        int statSize = statisticCalculator.RepeatCount;
        int statSizeProp = (int)((statSize < 350 ? 2 : 1.2) * statSize);

        if (statSizeProp <= storageSizeAdapted) return;
        storageSizeAdapted = statSizeProp;
    }
    /// <summary>
    /// Runs only when storage is full. The scan starts at a third of capacity once the cursor has
    /// reached it, otherwise at the margin. The first complete-reference picture found above index
    /// 0 becomes the new front. With capacity 300, cursor 120 and such a picture at 90, frames 0–89
    /// are removed.
    /// </summary>
    private void _move2Start()
    {
        if (storage.Count < storageSizeAdapted)
            return;
        if (curIndex <= remFromEdgeOffset) return;

        for(int i = storageSizeAdapted / 3 <= curIndex ? storageSizeAdapted / 3 : remFromEdgeOffset; i < curIndex; i++)
        {
            int mark = _fromIdxBck2CompletePictureIdx(i);
            if (mark > 0)
            {
                _remove(0, mark);
                break;
            }
        }

        if (curIndex > storage.Count - 1)
            throw new IndexOutOfRangeException(string.Format("error was occurred while clean frames: cur index: {0}, frames count: {1}", curIndex, storage.Count));
    }
    /// <summary>
    /// Frames are disposed after removal. The cursor shifts only when it lies beyond start + count;
    /// for example, removing 90 from 0 moves cursor 120 to 30.
    /// </summary>
    private void _remove(int start, int count)
    {
        List<FrameRequestDataWithLink> range = storage.GetRange(start, count);
        storage.RemoveRange(start, count);
        foreach (FrameRequestDataWithLink frame in range)
        {
            frame.Dispose();
        }

        if (curIndex > start && curIndex > start + count)
            curIndex -= count;
    }
    /// <summary>
    /// Returns -1 when no usable picture exists at or before offset.
    /// </summary>
    private int _fromIdxBck2PictureIdx(int offset)
    {
        for(int idx = offset; idx >= 0; idx--)
        {
            if (storage[idx].FrameType == FrameTypes.Picture && !FrameExtensions.IsCompleteOrNoFrame(storage[idx]))
                return idx;
        }
        return -1;
    }
    private int _fromIdxBck2CompletePictureIdx(int offset)
    {
        for (int idx = offset; idx >= 0; idx--)
        {
            if (storage[idx].frame.IsCompleteFrameRef() && storage[idx].FrameType == FrameTypes.Picture)
                return idx;
        }
        return -1;
    }
    /// <summary>
    /// Returns the insertion point for the frame. That is Count for a flagged input, the first
    /// flagged stored frame, or the first same-type stored frame at or after it in direction order.
    /// On equal times, the stored NumInSeq must be at least the input's: stored times 1,2,3 with
    /// input time 2 and NumInSeq 5 against a stored 7 gives 1.
    /// </summary>
    private int _idxByFrameOrLastPicture(FrameRequestDataWithLink frame)
    {
        if (FrameExtensions.IsCompleteOrNoFrame(frame))
            return storage.Count;

        for (int idx = 0; idx < storage.Count; idx++)
        {  
            if(FrameExtensions.IsCompleteOrNoFrame(storage[idx]))
                return idx;

            int result = _compare(storage[idx].Link.timestmp, frame.Link.timestmp);
            if (result >= 0 && storage[idx].FrameType == frame.FrameType)
                if (result != 0 || frame.frame.FrameWrapper.Id.NumInSeq <= storage[idx].frame.FrameWrapper.Id.NumInSeq)
                    return idx;
        }
        return storage.Count;
    }
    private int _compare(DateTime x, DateTime y)
    {
        if (IsForward)
            return x.CompareTo(y);
        return x.CompareTo(y) * -1;
    }
    /// <summary>
    /// Because the comparison is &lt;=, ties keep the later picture. A flagged picture stops the
    /// scan, returning the best match so far or the picture before it.
    /// </summary>
    private int _getIdx(DateTime timestmp)
    {
        if (!storage.Any())
            return -1;

        if (FrameExtensions.IsCompleteOrNoFrame(storage.First()))
            return -1;

        int potentialIdx = -1;
        TimeSpan prev = TimeSpan.MaxValue;
        for (int idx = 0; idx < storage.Count; idx++)
        {
            if(storage[idx].FrameType == FrameTypes.Picture)
            {
                if (FrameExtensions.IsCompleteOrNoFrame(storage[idx]))
                    return potentialIdx >= 0 ? potentialIdx : _fromIdx2LastIFrIdx(idx - 1);

                TimeSpan curr = (storage[idx].Link.timestmp - timestmp).Duration();
                if(curr <= prev)
                {
                    prev = curr;
                    potentialIdx = idx;
                }
            }
        }
        if(potentialIdx < 0)
            return _fromIdx2LastIFrIdx(storage.Count - 1);

        return potentialIdx;
    }
    /// <summary>
    /// Returns the nearest picture-type index at or before idx, or -1.
    /// </summary>
    private int _fromIdx2LastIFrIdx(int idx)
    {
        for (int i = idx; i >= 0; i--)
        {
            if (storage[i].FrameType == FrameTypes.Picture)
                return i;
        }
        return -1;
    }
}
