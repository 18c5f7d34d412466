/*
 * Plays recorded video back from an archive and hands frames to a consumer, and also reads an
 * archive frame by frame. Frames are wrapped with a request id. ArchivePlaybackController
 * registers its own handlers on a DvrArchiveProvider; these handlers push copies of frames into a
 * bounded queue, and PlayAndGetFrame takes frames out of it. Flow control uses two water marks:
 * above the high mark the provider is stopped and the current frame's timestamp is saved. Once the
 * queue falls below the low mark, playback is re-requested from that timestamp, and older frames
 * are skipped. FindFrameAt puts the controller in search mode, which the next end-of-archive
 * callback ends.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;


using Gardalor;

using log4net;

using Gardalor.NewArchive;
using Gardalor.Archiving;
using System.Net.NetworkInformation;
using System.Xml.XPath;
using System.IO.Compression;
using System.Xml.Serialization;
using System.Security.Cryptography;
using Ionic.Zip;
using Microsoft.Win32;
using System.IO.Pipes;

/// <summary>
/// Срез с идентификатором запроса
/// </summary>
public class ReferencedFrame : FrameDataWithReqId, IDisposable, IReferencedData
{
    /// <summary>
    /// Ссылка на срез
    /// </summary>
    public FrameLink Link;
    /// <summary>
    /// Null unless the caller passes a value; copies carry it over unchanged.
    /// </summary>
    public Nullable<bool> IsEndOfArchive;

    public ReferencedFrame(Guid reqId, FrameTypes frameType, Gardalor.RealTimeFrameProviding.FrameRef frameRef, FrameLink link, Nullable<bool> isEndofArchive = null) : base(reqId, frameType, frameRef) 
    {
        Link = link;
        IsEndOfArchive = isEndofArchive;
    }

    /// <summary>
    /// The cast always succeeds because CreateReferencedCopy builds a ReferencedFrame.
    /// </summary>
    public ReferencedFrame CreateTypedCopy()
    {
        return (ReferencedFrame)CreateReferencedCopy();
    }

    /// <summary>
    /// Сделать копию
    /// </summary>
    /// <returns></returns>
    public IReferencedData CreateReferencedCopy()
    {       
        // The copy gets the result of frame.GetCopy() instead of this instance's frame, with the
        // same request id, frame type, Link and end-of-archive flag.
        return new ReferencedFrame(this.reqId, this._FrameType, 
            this.frame != null ? this.frame.GetCopy() : null,
            this.Link,
            this.IsEndOfArchive);
    }

    private volatile bool m_Disposed = false;

    /// <summary>
    /// Only the first call disposes the frame, because the flag is set before the disposal; later
    /// calls do nothing.
    /// </summary>
    public void Dispose()
    {
        if (!m_Disposed)
        {
            m_Disposed = true;

            if (frame != null)
            {
                frame.Dispose();
            }
        }
    }
}

public class ArchiveFrameSearchResult
{
    /// <summary>
    /// Срез
    /// </summary>
    public Gardalor.RealTimeFrameProviding.FrameRef Frame;
    /// <summary>
    /// Ссылка на срез
    /// </summary>
    public FramePartLink PartLink;
    /// <summary>
    /// Статус результата поиска архива
    /// </summary>
    public ArchiveFramePartResultStatus   Status;
    public ArchiveFrameSearchResult(Gardalor.RealTimeFrameProviding.FrameRef frame, FramePartLink link, ArchiveFramePartResultStatus status)
    {
        Frame = frame;
        PartLink = link;
        Status   = status;
    }

    /// <summary>
    /// Builds the status from the inputs. If the frame or the link is null, the third status
    /// argument is false and the source id is Guid.Empty. Otherwise it is true and the frame's
    /// SrcId.
    /// </summary>
    public ArchiveFrameSearchResult(Gardalor.RealTimeFrameProviding.FrameRef frame, FramePartLink link, DateTime lastCheckedTime, bool searchFinished)
    {
        Frame = frame;
        PartLink = link;
        if (frame == null || link == null)
        {
            Status = new ArchiveFramePartResultStatus(lastCheckedTime, searchFinished, false, Guid.Empty);
        }
        else
        {
            Status = new ArchiveFramePartResultStatus(
                lastCheckedTime,
                searchFinished,
                true, 
                frame.SrcId);
        }
    }
}



/// <summary>
/// Reads frames from the first video node of an IArchiveReader. It keeps a forward position and,
/// when asked for a live position, a backward one.
/// </summary>
public class ArchiveFrameReader2
{
    protected readonly IArchiveReader    Source;
    protected readonly ArchiveStreamInfo    StreamInfo;

    protected ArchivePos                    CurrentPos;
    protected ArchivePos                    NextPos;
    private bool             _ReadForward          = true;

    protected ArchivePos                    BackwardPos;
    public ArchiveFrameReader2(IArchiveReader node, bool requestLivePos = false, DateTime?   requestDateTime = null)
    {
        if (node == null)
        {
            throw new ArgumentNullException("mcmReadFile");
        }
        this.Source = node;
        // Requires Videonodes to have at least one entry.
        this.StreamInfo = this.Source.Videonodes[0];
        this.SetStartPositions(node, requestLivePos, requestDateTime);
    }
    public void SetStartPositions(IArchiveReader node, bool requestLivePos = false, DateTime?
       requestDateTime = null)
    {
        // Without a requested time, reading starts at the stream's BeginTimestamp.
        DateTime dateTime = requestDateTime ?? this.StreamInfo.BeginTimestamp;
        this.CurrentPos = node.GetArchivePosByTime(this.StreamInfo.SrcIndex, true, dateTime, true);
        this.NextPos = this.CurrentPos;
        // BackwardPos stays null unless requestLivePos is true, and with it null every read goes
        // forward.
        this.BackwardPos = (requestLivePos ? node.GetArchivePosByTime(this.StreamInfo.SrcIndex, false, dateTime, true) : null);
    }
    public Gardalor.RealTimeFrameProviding.FrameRef GetNextFrame()
    {
        // NextPos becomes null once FindArchivePos returns null for it, and from then on every
        // call returns null.
        if (this.NextPos == null)
        {
            return null;
        }
        // If the read yields null, no position moves, so the next call tries the same NextPos
        // again.
        using (Gardalor.RealTimeFrameProviding.FrameRef frameRef = this.Source.TryReadFrame(this.StreamInfo.SrcIndex, this._ReadForward, this.NextPos, false))
        {
            if (frameRef == null)
                return null;
           
            // Reset on every successful read, because only the backward branch below sets it to
            // false.
            this._ReadForward = true;
            // Reads go forward unless a backward position exists and the forward position has
            // reached or passed it. In that case the next read steps backward from BackwardPos.
            // When FindArchivePos returns null, the forward position moves on and later reads go
            // forward again.
            if (this.BackwardPos == null || this.BackwardPos.FilePos > this.CurrentPos.FilePos)
            {
                this.CurrentPos = this.Source.FindArchivePos(this.StreamInfo.SrcIndex, true, this.CurrentPos, true, false);
                this.NextPos = this.CurrentPos;
            }
            else if ((this.BackwardPos = this.Source.FindArchivePos(this.StreamInfo.SrcIndex, false, this.BackwardPos, true, false)) != null)
            {
                this._ReadForward = false;
                this.NextPos = this.BackwardPos;
            }
            else
            {
                this.CurrentPos = this.Source.FindArchivePos(this.StreamInfo.SrcIndex, true, this.CurrentPos, true, false);
                this.NextPos = this.CurrentPos;
            }
            // A copy is returned because frameRef is disposed when the using block ends.
            return frameRef.GetCopy();
        }
    }
}
internal partial class ArchivePlaybackController : IDisposable, IArchiveSearcher
{
    private Guid _RequestId;

         const int                        MaxCacheSize    = 10000;

    private bool                _PausedByOverflow    = false;
    private bool                _WaitingForResume    = false;
    private DateTime            _ResumeTime = default(DateTime);

    // Срезы отложенные для предотвращения зависания получения при добавлении новых запросов
    readonly DataQueue<ReferencedFrame>    _FrameQueue;
    /// <summary>
    /// The gap between the marks gives hysteresis. The provider is stopped after an enqueue pushes
    /// Count past 4000 (for example to 4001). It is not asked to play again until Count drops below
    /// 2000, which takes about 2002 frames taken out of the queue.
    /// </summary>
    const int                                 NextDataWaterLevelHigh   = 4000;
    const int                                 NextDataWaterLevelLow    = 2000;



    private readonly Action<Guid, ReferencedFrame> _OnFrame;
    private readonly Action<Guid, ReferencedFrame> _OnEndOfArchive;
    private readonly Action<Guid, DateTime, DateTime, List<VideoFragment>> _OnResultOfSearchFragments;

    

    /// <summary>
    /// The request id is taken from the provider once, here. _NeedRestart starts true so the first
    /// PlayAndGetFrame call always calls Play.
    /// </summary>
    public ArchivePlaybackController(

        DvrArchiveProvider Searcher, 
        Action<Guid, ReferencedFrame> OnFrame, 
        Action<Guid, ReferencedFrame> OnEndOfArchive, 
        Action<Guid, DateTime, DateTime, List<VideoFragment>> onResultOfSearchFragments)
    {
        _FrameQueue = new DataQueue<ReferencedFrame>(MaxCacheSize, false, false);
        _NeedRestart = true;
        _LastFrameLocker = new object();
        _ArchiveProvider = Searcher;
        SetRequestId(this._ArchiveProvider.RequestId);
        // Uses _LastFrameLocker, so the locker has to be created before this line.
        LastFrameWithReqIdEx = new Gardalor.RealTimeFrameProviding.ObjectKeeper<ReferencedFrame>(_LastFrameLocker);
        this._ArchiveProvider.OnFrame(new Action<Guid, ReferencedFrame>(this.OnProviderFrame));
        this._ArchiveProvider.OnEndOfArchive(new Action<Guid, ReferencedFrame>(this.OnProviderEndOfArchive));
        this._ArchiveProvider.OnResultOfSearchFragments(new Action<Guid, DateTime, DateTime, List<VideoFragment>>(this.OnProviderFragments));
        _OnFrame = OnFrame;
        _OnEndOfArchive = OnEndOfArchive;
        _OnResultOfSearchFragments = onResultOfSearchFragments;
    }
    private void OnProviderFragments(Guid reqId, DateTime beginTime, DateTime endTime, List<VideoFragment> fragments)
    {
        if (_OnResultOfSearchFragments == null)
        {
            return;
        }
        _OnResultOfSearchFragments.Invoke(reqId, beginTime, endTime, fragments);
    }
    /// <summary>
    /// During a FindFrameAt search, the end-of-archive frame ends the search: queued frames are
    /// dropped and this frame becomes the last frame. Outside a search, a copy is queued so the
    /// consumer sees it after the frames before it.
    /// </summary>
    private void OnProviderEndOfArchive(Guid reqId, ReferencedFrame frame)
    {
        if (this._SearchingFrame)
        {
            this._FrameQueue.Clear();
            this._SearchingFrame = false;
            this.SetLastFrame(frame);
            if (this._OnEndOfArchive != null)
            {
                this._OnEndOfArchive.Invoke(reqId, frame);
                return;
            }
        }
        else
        {
            this._FrameQueue.Enqueue(frame.CreateTypedCopy());
        }
    }

    /// <summary>
    /// Entries without frame data are queued at once, skipping the pause and resume checks below.
    /// </summary>
    private void OnProviderFrame(Guid reqId, ReferencedFrame frame)
    {
        if (frame.frame == null)
        { 
            this._FrameQueue.Enqueue(frame.CreateTypedCopy());
            return;
        }
      
        // After a resume, the provider starts again from _ResumeTime, so frames stamped earlier
        // are dropped. A frame stamped exactly _ResumeTime passes this check.
        if (this._WaitingForResume && frame.frame.FrameWrapper.TimeStamp < this._ResumeTime)
        {
            return;
        }
        // Frames that still arrive after Stop while paused are dropped; the resume replays them.
        if (!this._PausedByOverflow)
        {
            this._FrameQueue.Enqueue(frame.CreateTypedCopy());
        }
        // The first frame that passes the timestamp check ends the skip phase.
        if (this._WaitingForResume)
        {
            this._WaitingForResume = false;
        }

        // Checked after the enqueue, so the frame that crosses the mark is queued and its
        // timestamp becomes the resume point.
        if (!this._PausedByOverflow && this._FrameQueue.Count > NextDataWaterLevelHigh)
        {
            this._ArchiveProvider.Stop();
            this._PausedByOverflow = true;
            this._ResumeTime = frame.frame.FrameWrapper.TimeStamp;
        }
    }

    /// <summary>
    /// Uses the provider's current RequestId, not the _RequestId captured at construction.
    /// </summary>
    public void NotifyFrame(ReferencedFrame lastFrameWithReqId)
    {
        if (_OnFrame != null)
        {
            _OnFrame.Invoke(_ArchiveProvider.RequestId, lastFrameWithReqId);
        }
    }

    /// <summary>
    /// Clears the overflow flags so a pause left over from earlier playback does not filter the
    /// frames of this search.
    /// </summary>
    public void FindFrameAt(DateTime time)
    {
        this._SearchingFrame = true;

        _WaitingForResume = false;
        _PausedByOverflow = false;
        _ArchiveProvider.FindVideoFrame(time);
    }

    public void FindFragmentsBetween(DateTime beginTime, DateTime endTime)
    {
        // Asks for a window one hour wider on each side; for example, 10:00–11:00 becomes
        // 09:00–12:00.
        this._ArchiveProvider.FindFragments(DateTimeExtensions.AddHoursClamped(beginTime, -1d), DateTimeExtensions.AddHoursClamped(endTime, 1d));
    }
    /// <summary>
    /// Play is called only when the direction changes or a restart is pending. A call with the same
    /// direction and different speed or options does not restart playback. Every call ends by
    /// taking the next frame from the queue.
    /// </summary>
    public ReferencedFrame PlayAndGetFrame(bool forward, double speed, bool isSingleStep, bool isSyncPlayback, int skipCount, int imageQuality, Guid requestId, SearchTypes searchMode = SearchTypes.Nearest, DateTime? startTime = null, bool withAudio = false, bool keepPosition = false, bool forceRefresh = false)
    {
        if (this._LastForward != forward || this._NeedRestart)
        {
            this._NeedRestart = false;
            this._LastForward = forward;

            // Срезы отложенные для предотвращения зависания получения при добавлении новых запросов
            this._FrameQueue.Clear();
            this._WaitingForResume = false;
            this._PausedByOverflow = false;

            // Kept so the overflow resume below can call Play again with the same arguments.
            this._LastPlayRequest = new ArchivePlaybackController.PlayRequest()
            {
                Forward         = forward,
                Speed  = speed,
                IsSingleStep              = isSingleStep,
                IsSyncPlayback      = isSyncPlayback,
                SkipCount         = skipCount,

                KeepPosition    = keepPosition,
                
                WithAudio = withAudio,
                ForceRefresh   = forceRefresh,

                SearchMode     = searchMode,
                StartTime              = startTime,


            };

            _ArchiveProvider.Play(forward, speed, isSingleStep, isSyncPlayback, skipCount, startTime, withAudio, keepPosition, forceRefresh, searchMode);


        }

        // Resumes only when paused, the queue is below the low mark, and no resume is already
        // waiting for frames.
        if (_PausedByOverflow && _FrameQueue.Count < NextDataWaterLevelLow && !_WaitingForResume)
        {
            // Режим, в котором сначала дочитывается старый архив для перекачки в h264, а потом читается новый плей

            _WaitingForResume = true;
            _PausedByOverflow = false;
            // Overwrites the stored start time, so any later resume also starts from the newest
            // pause point.
            this._LastPlayRequest.StartTime = new DateTime?(_ResumeTime);


            this._ArchiveProvider.Play(
                    _LastPlayRequest.Forward,
                    _LastPlayRequest.Speed,
                    _LastPlayRequest.IsSingleStep,
                    _LastPlayRequest.IsSyncPlayback,
                    _LastPlayRequest.SkipCount,
                    _LastPlayRequest.StartTime,
                    _LastPlayRequest.WithAudio,
                    _LastPlayRequest.KeepPosition,
                    _LastPlayRequest.ForceRefresh,
                    _LastPlayRequest.SearchMode);



        }

        // Returns whatever the queue gives back when dequeued with an argument of 60000.
        return _FrameQueue.Dequeue(60000);
    }

    /// <summary>
    /// Fixed answers; this controller reports that it supports neither stepping nor pausing.
    /// </summary>
    public bool SupportsStepping()
    {
        return false;
    }

    public bool SupportsPausing()
    {
        return false;
    }

    /// <summary>
    /// Sets _NeedRestart so the next PlayAndGetFrame calls Play even in the same direction. The
    /// queue is cleared there, not here.
    /// </summary>
    public void StopPlayback()
    {
        _NeedRestart = true;
        _WaitingForResume = false;
        _PausedByOverflow = false;
        _ArchiveProvider.Stop();
    }
    public Guid GetSourceId()
    {
        return this._ArchiveProvider.SourceId;
    }
    public void SetSourceId(Guid value)
    {
        this._ArchiveProvider.SourceId = value;
    }
    /// <summary>
    /// The provider is disposed first, so queued frames are cleared after it.
    /// </summary>
    public void Dispose()
    {
        _ArchiveProvider.Dispose();
        // Позаботиться о срезах 
        _FrameQueue.Clear();
    }


    /// <summary>
    /// Returns the id captured from the provider in the constructor.
    /// </summary>
    public Guid GetRequestId()
    {
        return this._RequestId;
    }
    private void SetRequestId(Guid Value)
    {
        this._RequestId = Value;
    }

   


    /// <summary>
    /// Hands out a copy from the keeper, not the stored frame.
    /// </summary>
    public ReferencedFrame GetLastFrame()
    {
       return LastFrameWithReqIdEx.GetObjectCopy() ;
    }
    public void SetLastFrame(ReferencedFrame frame)
    {
        LastFrameWithReqIdEx.SetObject(frame);
    }



    protected readonly object _LastFrameLocker;
    protected readonly Gardalor.RealTimeFrameProviding.ObjectKeeper<ReferencedFrame> LastFrameWithReqIdEx;
    private bool _NeedRestart;
    private bool _LastForward;
    private bool _SearchingFrame;
    private ArchivePlaybackController.PlayRequest _LastPlayRequest;
    /// <summary>
    /// Snapshot of the arguments of the last Play call that PlayAndGetFrame made, reused when
    /// resuming after an overflow.
    /// </summary>
    private class PlayRequest
    {
        public bool             Forward;
        public double           Speed;
        public bool             IsSingleStep;
        public bool             IsSyncPlayback;
        public int              SkipCount;
        public Nullable<DateTime> StartTime;
        public bool             WithAudio;
        public bool             KeepPosition;
        public bool             ForceRefresh;
        public SearchTypes SearchMode;
    }
}
