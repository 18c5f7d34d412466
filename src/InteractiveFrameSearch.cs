/*
 * Runs an interactive archive frame search for one current request id and pushes results into a
 * data queue. StartInteractiveSearch resets the search state and creates a buffer helper that
 * calls DoInteractiveSearch to pull frame parts. QueueNextFramePart schedules a thread-pool job
 * that takes the next buffered result, decodes its frame and crops a thumbnail before enqueuing
 * it. DoInteractiveSearch gathers frames from the latest I-frame onward, and at each frame part
 * link ProcessFramePartLink hands out a copy of that group. Shared state is guarded by _sync, and
 * the steps recheck _reqId so that work for a replaced request stops.
 */
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.RealTimeFrameProviding;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Versioning;
using System.Threading;

public class InteractiveFrameSearch
{
    /// <summary>
    /// The session is created with this id, not with the per-request id.
    /// </summary>
    public InteractiveFrameSearch(Guid iid, DataQueue<DataWithReqId> queue)
    {
        _framePartReader = queue;
        _iid = iid;
    }

    #region Publics

    public void StartInteractiveSearch(Guid reqId, InteractiveSearchParams parameters, int archivePlayerIndex)
    {
        lock (_sync)
        {
            // The previous helper is terminated before being replaced. The field starts with a
            // helper already set, so the first call also has one to terminate.
            _bufHelper.Terminated = true;
            _bufHelper = null;
            _reqId = reqId;
            // The parameters are reset before the new helper is created, because that helper calls
            // DoInteractiveSearch, which uses the new session and start time.
            this.ResetParams(parameters);
            _bufHelper = new FramePartsForwardProcessBufferHelper(Guid.Empty, archivePlayerIndex, ARCHIVE_FRAMEPART_PLAYER_DEFAULTSIZE, reqId, DoInteractiveSearch);
        }
    }     

    public void QueueNextFramePart(Guid reqId)
    {
        lock (_sync)
        {
            // Requests carrying an id that is no longer current are ignored.
            if (_reqId == reqId)
            {                                                      
                // The worker uses the helper that is current at queuing time, even if a later
                // restart replaces the field.
                var bufHelper = _bufHelper;
                SearchRequest th = new SearchRequest(reqId, bufHelper);
                ThreadPool.QueueUserWorkItem(_CloseForwardProcessPrivate, th);
            }
        }
    }

    public void StopSearch()
    {
        lock (_sync)
        {
            // The enumerator is disposed and the helper is terminated under the lock, so that no
            // search step runs at the same time.
            if (_iss != null)
            {
                _iss.Dispose();
                _iss = null;
            }
            if (_bufHelper != null)
                _bufHelper.Terminated = true;
        }
    }

    #endregion

    #region Privates

    /// <summary>
    /// Subclasses may override the threshold that is passed to CropFrame.
    /// </summary>
    protected virtual double GetMotionThreshold()
    {
        return FrameThumbnailBuilder.PARAM_LOAD_M_IN_SEC;
    }

    private void ResetParams(InteractiveSearchParams iParam)
    {
        if (_iss != null)
        {
            _iss.Dispose();
            _iss = null;
        }
        // Each reset starts a fresh frame group, clears the last validated group and clears the
        // flag for repeating the previous group.
        _iframesPrev = new List<RawFrameWrapper>(16);
        _frames = null;
        _isFramePrevParsed = true; ;
        _monotonyMotionInt = false;
        // The start time is the later of the requested fromTime and the earliest channel FromTime.
        // Channels at 10:00 and 10:05 with fromTime 9:00 give 10:00, and fromTime 10:30 gives
        // 10:30. With no channels the start time is DateTime.MaxValue.
        _findChanSelectedPrev = getMinTime(iParam);
        iParam.fromTime = _findChanSelectedPrev;
        _session = CreateSearchSource(iParam, _iid);
    }

    protected virtual InteractiveSearchSession CreateSearchSource(InteractiveSearchParams interSearchParams, Guid reqId)
    {
        return new InteractiveSearchSession(interSearchParams, reqId);
    }      

    private DateTime getMinTime(InteractiveSearchParams iParams)
    {
        DateTime minTime = DateTime.MaxValue;
        foreach (InteractiveSearchChannelParams cParams in iParams.ChannelParams)
            if (minTime > cParams.FromTime)
                minTime = cParams.FromTime;
        DateTime fromTime = iParams.fromTime;
        if (minTime > fromTime)
            fromTime = minTime;
        return fromTime;
    }

    /// <summary>
    /// Lazily starts an enumerator from the stored start time and reads from it until it returns
    /// null, a status ends the call, or a frame part link yields output.
    /// </summary>
    private void DoInteractiveSearch(Guid reqId, out FrameRef frameRef, out FramePartLink link, out ArchiveFramePartResultStatus operationStatus)
    {
        frameRef = null;
        link = null;
        operationStatus = ArchiveFramePartResultStatus.Empty;

        try
        {
            ArchiveFramePartEnumerator iss;
            lock (_sync)
            {
                if (_reqId != reqId)
                    return;
                iss = _iss;
            }

            // The enumerator is created in a second lock with the id checked again, so a search
            // restarted in between is not touched.
            if (iss == null)
            {
                lock (_sync)
                {
                    if (_reqId != reqId)
                        return;
                    _iss = _session.StartSearch(_findChanSelectedPrev);
                    iss = _iss;
                }
            }

            if (iss == null)
                return;

            object resp;
            while ((resp = iss.GetNext()) != null)
            {
                if (resp is ArchiveFramePartResultStatus)
                {
                    ArchiveFramePartResultStatus s = (ArchiveFramePartResultStatus)resp;
                    operationStatus = s;
                    // When the search reports that it has finished, it is restarted from the last
                    // link timestamp. If a new enumerator appears, the status is changed to not
                    // finished and reading continues.
                    if (s.SearchFinished)
                    {
                        lock (_sync)
                        {
                            if (_reqId != reqId)
                                return;
                            iss = _session.StartSearch(_findChanSelectedPrev);
                            _iss = iss;
                        }
                        if (iss != null)
                        {//странный случай попробуем еще раз
                            s.SearchFinished = false;
                            operationStatus = s;
                        }
                        else
                            return;
                    }
                    else
                    {
                        // A status that found no frames ends the call and returns that status.
                        if (!s.FramesFinded)
                            return;
                    }
                }
                else
                {                           
                    //Собиратель I и P фреймов
                    RawFrameWrapper rfw;
                    lock (_sync)
                    {
                        if (_reqId != reqId)
                            return;
                        if ((rfw = resp as RawFrameWrapper) != null)
                        {
                            // An I-frame starts a new group, so earlier frames are released and
                            // cleared. The list then holds the latest I-frame and the P-frames
                            // after it.
                            if (!RawFramesExtensions.IsPFrame(rfw))
                            {
                                _iframesPrev.DelConsumersForIEnumerable();
                                _iframesPrev.Clear();
                            }
                            // Marks that frames arrived after the last link.
                            _isFramePrevParsed = true;
                            _iframesPrev.Add((RawFrameWrapper)resp);
                        }
                        else if (resp is FramePartLink)
                        {
                            // A link ends the call with the assembled frame reference and the
                            // link.
                            ProcessFramePartLink((FramePartLink)resp, ref frameRef, ref link);
                            return;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // After an error the outputs are set back to empty values.
            LogHost.LogException(ex, "Ошибка при получении части кадра.");
            frameRef = null;
            link = null;
            operationStatus = ArchiveFramePartResultStatus.Empty;

        }
    }

    #region NEW

    private void ProcessFramePartLink(FramePartLink fpl, ref FrameRef frameRef, ref FramePartLink link)
    {
        // When no frames arrived after the previous link and the last group was valid, that same
        // group is handed out again.
        bool isFTs = !_isFramePrevParsed && _monotonyMotionInt;
        _isFramePrevParsed = false;
        if (isFTs)
        {
            if (frameRef != null)
                frameRef.Dispose();

            // The group is copied and consumers are added, so the new FrameRef holds its own
            // references; any frame reference already assigned is disposed first.
            RawFrameWrapper[] tc = new RawFrameWrapper[_frames.Length];
            _frames.CopyTo(tc, 0);
            tc.AddConsumersForIEnumerable();

            frameRef = new FrameRef(tc, fpl.srcid);
            link = fpl;
        }
        else
        {
            _monotonyMotionInt = false;
            // An empty group produces no output.
            if (_iframesPrev.Count == 0)
            {
                LogHost.LogDebugMessage("список prevFrames пуст.");
                return;
            }
            _frames = _iframesPrev.ToArray();

            // The dependency fill must cover every gathered frame. Otherwise no output is produced
            // and the group is not reused at later links.
            if (DependencyFrameHelper.FillDependens(_frames) != _iframesPrev.Count)
            {
                LogHost.LogDebugMessage("frame's depends not correct");
                return;
            }
            _monotonyMotionInt = true;

            if (frameRef != null)
                frameRef.Dispose();

            RawFrameWrapper[] tc = new RawFrameWrapper[_frames.Length];
            _frames.CopyTo(tc, 0);
            tc.AddConsumersForIEnumerable();

            frameRef = new FrameRef(tc, fpl.srcid);
            link = fpl;
            // A restarted search begins at this link's timestamp.
            _findChanSelectedPrev = fpl.timestmp;
        }

    }

    #endregion

    private void _CloseForwardProcessPrivate(object o)
    {
        ArchiveFrameSearchResult dataWrq = null;
        try
        {
            SearchRequest t = (SearchRequest)o;
            // The id is checked before and after the blocking GetNext, so a result for a replaced
            // request is not enqueued.
            lock (_sync) { if (_reqId != t.RequestId) return; }
            dataWrq = t.bufHelper.GetNext(86400000);

            lock (_sync) { if (_reqId != t.RequestId) return; }

            //При явном состоянии ошибки - генерим ошибку
            if (dataWrq == null)
            {
                // A missing result is still reported, as an Empty status without a link.
                _framePartReader.Enqueue(new FramePartWithReqId(t.RequestId, null) { SearchStatus = ArchiveFramePartResultStatus.Empty });
            }
            else
            {
                FramePartWithReqId fp = new FramePartWithReqId(t.RequestId, dataWrq.PartLink);

                if (dataWrq.Frame != null) //Если получен конкретный фрейм, то его надо декодировать
                {
                    //Закладываем затраты на декодировку и преобразование в битмап.
                    IDecodedFrame2 dframe = _decoder.DecodeVideoFrame(dataWrq.Frame.GetCopy(), false); //получить декодированный кадр
                    try
                    {
                        //До закрытия канала, гарантируется, что декодер жив и можно получить кадр.                    
                        if (dframe != null)
                        {
                            fp.MotionObjectFrame = _frBmUtils.CropFrame(dframe, dataWrq.PartLink, GetMotionThreshold()); //Получить битмап + определить изменение движения.
                        }
                        else
                        {
                            LogHost.LogErrorMessage("Не смог продекодирвоать кадр при интерактивном поиске.");
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHost.LogException(ex, "fsdkfdgdfl");
                    }
                }

                // The status is set even when decoding or cropping failed.
                fp.SearchStatus = dataWrq.Status;
                // Проталкиваем
                _framePartReader.Enqueue(fp);
            }
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "kfgd,gldfl");
        }
        finally
        {
            // The frame taken from the buffer is disposed on every path, including early returns.
            if (dataWrq != null && dataWrq.Frame != null)
                dataWrq.Frame.Dispose();
        }
    }
    #endregion

    #region Fields

    private class SearchRequest
    {
        public readonly Guid RequestId;
        public readonly FramePartsForwardProcessBufferHelper bufHelper;

        public SearchRequest(Guid reqId, FramePartsForwardProcessBufferHelper bufHelper)
        {
            this.bufHelper = bufHelper;
            this.RequestId = reqId;
        }
    }

    /// <summary>
    /// Buffer size given to every helper that is created.
    /// </summary>
    private const int ARCHIVE_FRAMEPART_PLAYER_DEFAULTSIZE = 8192;

    /// <summary>
    /// True when frames arrived after the last link; ProcessFramePartLink reads it to decide
    /// whether to rebuild the group.
    /// </summary>
    private bool _isFramePrevParsed = true;
    private readonly IFrameDecoder _decoder = ApplicationHost.PluginManager.GetService<IFrameFactory>().CreateFrameBuffer(false);

    /// <summary>
    /// The last group that passed the dependency check, reused while no new frames arrive.
    /// </summary>
    private RawFrameWrapper[] _frames;
    private List<RawFrameWrapper> _iframesPrev = new List<RawFrameWrapper>();
    private bool _monotonyMotionInt = false;
    /// <summary>
    /// Start time for starting or restarting the search; it moves forward to each handled link's
    /// timestamp.
    /// </summary>
    private DateTime _findChanSelectedPrev = AppHelpers.MinValidDate;
    private ArchiveFramePartEnumerator _iss;
    private InteractiveSearchSession _session;
    private readonly IQueueWriter<DataWithReqId> _framePartReader;
    private Guid _reqId = Guid.Empty;
    private readonly object _sync = new object();
    private readonly Guid _iid;
    /// <summary>
    /// A helper with no callback, present from the start so StartInteractiveSearch always has one
    /// to terminate.
    /// </summary>
    private FramePartsForwardProcessBufferHelper _bufHelper = new FramePartsForwardProcessBufferHelper(Guid.Empty, 0, ARCHIVE_FRAMEPART_PLAYER_DEFAULTSIZE, Guid.Empty, null);
    private readonly FrameThumbnailBuilder _frBmUtils = new FrameThumbnailBuilder();
    #endregion
}
