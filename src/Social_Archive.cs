/*
 * Plays and searches one video source's archive through a single active frame receiver, which
 * comes from a factory. Each playback or search call takes stateLock and records the current
 * action. It then issues a fresh request id, disposes the previous receiver and starts a new one
 * with a distributor that fits the mode. Distributor callbacks drop frames whose request id is
 * stale, so late output from a replaced receiver is ignored. Picture frames that match are stored
 * as the last frame, which GetFrameLinks uses to pick where the next request starts. Fragment
 * searches run on a background thread and report only if no newer search has replaced them.
 */
#region usings
using System;
using System.Collections.Generic;
using System.Threading;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.NewArchive;
using Gardalor.Util;
using Gardalor.Config;
#endregion

public class Social_Archive : ArchivePlayerBase, IDisposable, IArchivePlayer, IArchiveAllFramesFinder
{
    /// <summary>
    /// When user is null, _user is left as it is, and GetAuthInfo then falls back to the client's
    /// current user.
    /// </summary>
    public Social_Archive(IFramesReceiverFactory archiveFramesReceiverFabric, Guid srcId, Gardalor.Config.User user = null, ServerUrls forceServerUrls = null, bool disableOldArchive = false) : base(srcId)
    {
        lock (stateLock)
        {
            if (user != null)
            {
                _user = user;
            }

            serverUrlsOverride = forceServerUrls;
            _disableOldArchive = disableOldArchive;
            receiverFabric = archiveFramesReceiverFabric;
        }
    }

    #region IArchive members

    #region Dispose

    /// <summary>
    /// Stop runs first so that no receiver is still delivering while the stored last frame is
    /// cleared. Any exception is logged so that base.Dispose still runs.
    /// </summary>
    public override void Dispose()
    {
        try
        {
            this.Stop();

            lock (stateLock)
            {
                LastFrameWithReqIdEx.ClearObject();
            }
        }
        catch (Exception v)
        {
            LogHost.LogException(v, "ufddftsdsdsdm");
        }

        base.Dispose();
    }

    #endregion

    #region Поиск кадра

    /// <summary>
    /// Looks up the frame nearest frameTime with no entry link. Matching frames reach
    /// OnSoftwareSynchronizationNewFrame, which stores picture frames and raises FrameDropped. The
    /// tick is signalled right after Start so that the first delivery is released without waiting
    /// for a caller.
    /// </summary>
    public override void FindVideoFrame(DateTime frameTime)
    {
        lock (stateLock)
        {
            currentAction = ArchiveFrameReceiverAction.Find;

            var reqId = Guid.NewGuid();
            requestId = reqId;

            if (currentReceiver != null)
            {
                currentReceiver.Dispose();
                currentReceiver = null;
            }

            receiverParams = new ArchiveFramesReceiverParams(Guid.Empty, sourceId, new FrameLink(sourceId, frameTime, null), null, reqId, true, 1, true, false, false, true, SearchTypes.Nearest, _disableOldArchive);
            
            currentReceiver = receiverFabric.GetFramesReceiver(receiverParams, new TickFrameDistributor(16, 1, OnSoftwareSynchronizationNewFrame), 1, _user, serverUrlsOverride);
            currentReceiver.Start();

            if (currentReceiver.Distributor is TickFrameDistributor tickDistributor)
            {
                tickDistributor.SignalTick();
            }
        }
    }
    #endregion


    #region Поиск кадра с RequestId
     
    /// <summary>
    /// The caller supplies the distributor, so frames from this receiver do not pass through this
    /// class's callbacks unless that distributor routes them there.
    /// </summary>
    public void FindVideoFrameEx(ArchiveSearchCriteria criteria, FrameDistributorBase distributor, FrameRequestDataWithLink data = null)
    {
        lock (stateLock)
        {
            // An active search looks for an entry frame; any other search asks for integrity.
            currentAction = criteria.IsActive ? ArchiveFrameReceiverAction.FindEntryFrame : ArchiveFrameReceiverAction.FindWithIntegrity;

            var reqId = Guid.NewGuid();
            requestId = reqId;

            if (currentReceiver != null)
            {
                currentReceiver.Dispose();
                currentReceiver = null;
            }

            // Seeding the last frame before GetFrameLinks makes the caller's frame the starting
            // point, unless criteria.TimeStamp has a value, which takes precedence.
            if (data != null)
            {
                LastFrameWithReqIdEx.SetObject(data);
            }

            GetFrameLinks(criteria.IsExact, criteria.TimeStamp, out FrameLink keyFrameLink, out FrameLink entryFrameLink);
            receiverParams = new ArchiveFramesReceiverParams(Guid.Empty, sourceId, keyFrameLink, entryFrameLink, reqId, criteria.IsActive, criteria.Speed, criteria.IsReverse, criteria.IncludeAudio, criteria.UseKeyFramesCache, criteria.IsLive, criteria.SearchMode, _disableOldArchive);
            currentReceiver = receiverFabric.GetFramesReceiver(receiverParams, distributor, HttpHelper.ClampLevel(criteria.ResultLimit), _user, serverUrlsOverride);
            currentReceiver.Start();
        }
    }
    #endregion

    #region Воспроизведение

    public override void Play(bool forwardDir, double speed, bool onlyIFrame, bool showMissingReferenceFrames, int monitorFabricItemId, DateTime? frameTime = default, bool holdReferenceFrames = false, bool useKeyFramesCache = false, bool useFramesCache = false, SearchTypes searchFrameType = SearchTypes.Nearest)
    {
        lock (stateLock)
        {
            var newState = forwardDir ? ArchiveFrameReceiverAction.Playing : ArchiveFrameReceiverAction.PlayingBackward;
            // Returns early when already playing in the same direction, so a repeat call with a
            // different speed or time does not restart playback. Calling Stop first forces a
            // restart.
            if (currentAction == newState)
            {
                return;
            }

            currentAction = newState;
            var reqId = Guid.NewGuid();
            requestId = reqId;

            if (currentReceiver != null)
            {
                currentReceiver.Dispose();
                currentReceiver = null;

            }

            FrameLink keyFrameLink, entryFrameLink;
            GetFrameLinks(showMissingReferenceFrames, frameTime, out keyFrameLink, out entryFrameLink);

            receiverParams = new ArchiveFramesReceiverParams(Guid.Empty, sourceId, keyFrameLink, entryFrameLink, reqId, forwardDir, speed, onlyIFrame, holdReferenceFrames, useKeyFramesCache, useFramesCache, searchFrameType, _disableOldArchive);

            // The real-rate distributor sends frames to OnFramesCache, which raises FrameDelivered
            // for every frame that matches the current request.
            var param = new RealrateFrameDistributor(speed, forwardDir, monitorFabricItemId, OnFramesCache, 1000);
            currentReceiver = receiverFabric.GetFramesReceiver(receiverParams, param, HttpHelper.ClampLevel(monitorFabricItemId), _user, serverUrlsOverride);
            currentReceiver.Start();
        }
    }

    #endregion

    #region Запрос кадров

    public override bool WorksImmutable_RequestNextFrames()
    {
        return true;
    }

    /// <summary>
    /// Consecutive calls in the same direction reuse the running receiver and only signal another
    /// tick, so on those calls speed, frameTime and the other arguments are ignored. A change of
    /// direction, or any other prior action, disposes the receiver and starts over.
    /// </summary>
    public override void RequestNextFrames(bool forwardDir, double speed, bool onlyIFrame,
        bool showMissingReferenceFrames, int itemCount, int monitorFabricItemId, SearchTypes searchFrameType = SearchTypes.Nearest, DateTime? frameTime = default, bool holdReferenceFrames = false, bool useKeyFramesCache = false, bool useFramesCache = false)
    {
        lock (stateLock)
        {
            var newState = forwardDir ? ArchiveFrameReceiverAction.GetNextFrames : ArchiveFrameReceiverAction.GetPreviousFrames;
            if (newState != currentAction && currentReceiver != null)
            {
                currentReceiver.Dispose();
                currentReceiver = null;
            }

            if (currentReceiver == null)
            {
                currentAction = newState;
                var reqId = Guid.NewGuid();
                requestId = reqId;

                FrameLink keyFrameLink, entryFrameLink;
                GetFrameLinks(showMissingReferenceFrames, frameTime, out keyFrameLink, out entryFrameLink);

                var archiveFramesWithParam = new ArchiveFramesReceiverParams(Guid.Empty, sourceId, keyFrameLink, entryFrameLink, reqId, forwardDir, speed, onlyIFrame, holdReferenceFrames, useKeyFramesCache, useFramesCache, searchFrameType, _disableOldArchive);
                var param = new TickFrameDistributor(itemCount, monitorFabricItemId, OnRequestNextFrames);
                var monitorItemID = HttpHelper.ClampLevel(monitorFabricItemId);
                currentReceiver = receiverFabric.GetFramesReceiver(archiveFramesWithParam, param, monitorItemID, _user, serverUrlsOverride);
                currentReceiver.Start();
            }

            // Each call releases one tick, whether the receiver is new or reused.
            if (currentReceiver.Distributor is TickFrameDistributor tickDistributor)
            {
                tickDistributor.SignalTick();
            }
        }
    }
    #endregion

    #region Получение кадров

    public override bool WorksImmutable_GetNextFrames()
    {
        return true;
    }

    /// <summary>
    /// Pull mode: the receiver is reused as in RequestNextFrames, and the call blocks in
    /// WaitForFrame until the distributor yields a frame. The wait happens while stateLock is held,
    /// so every other call on this player waits until it returns.
    /// </summary>
    public override FrameRequestDataWithLink GetNextFrames(bool forwardDir, double speed, bool onlyIFrame,
        bool showMissingReferenceFrames, int itemCount, int monitorFabricItemId, Guid tempId, SearchTypes searchFrameType = SearchTypes.Nearest, DateTime? frameTime = default, bool holdReferenceFrames = false, bool useKeyFramesCache = false, bool useFramesCache = false)
    {
        lock (stateLock)
        {
            var newState = forwardDir ? ArchiveFrameReceiverAction.GetAndCacheNextFrames : ArchiveFrameReceiverAction.GetAndCachePreviousFrames;
            if (newState != currentAction && currentReceiver != null)
            {
                currentReceiver.Dispose();
                currentReceiver = null;
            }

            if (currentReceiver == null)
            {
                currentAction = newState;
                var reqId = Guid.NewGuid();
                requestId = reqId;

                FrameLink keyFrameLink, entryFrameLink;
                GetFrameLinks(showMissingReferenceFrames, frameTime, out keyFrameLink, out entryFrameLink);

                // Unlike the other modes, tempId is passed as the receiver's first identifier
                // instead of Guid.Empty.
                var archiveFramesWithParam = new ArchiveFramesReceiverParams(tempId, sourceId, keyFrameLink, entryFrameLink, reqId, forwardDir, speed, onlyIFrame, holdReferenceFrames, useKeyFramesCache, useFramesCache, searchFrameType, _disableOldArchive);
                var param = new PullFrameDistributor(itemCount);
                currentReceiver = receiverFabric.GetFramesReceiver(archiveFramesWithParam, param, HttpHelper.ClampLevel(itemCount), _user, serverUrlsOverride);
                currentReceiver.Start();
            }


            // Returns null when the running distributor is not a PullFrameDistributor.
            return (currentReceiver.Distributor as PullFrameDistributor)?.WaitForFrame(monitorFabricItemId);
        }
    }
    #endregion

    #region Остановка

    /// <summary>
    /// Setting the action to Stop means the next Play in either direction differs from the current
    /// action and starts a new receiver.
    /// </summary>
    public override void Stop()
    {
        lock (stateLock)
        {
            currentAction = ArchiveFrameReceiverAction.Stop;

            if (currentReceiver != null)
            {
                currentReceiver.Dispose();
                currentReceiver = null;
            }
        }
    }
    #endregion

    #endregion

    #region IArchiveAllFramesFinder members


    public override bool WorksImmutable_FindFragments()
    {
        return true;
    }

    #endregion

    #region Public methods


    /// <summary>
    /// Each call replaces fragmentsRequestId, so only the most recent search raises FragmentsFound;
    /// earlier threads still run but stay silent.
    /// </summary>
    public override void FindFragments(DateTime fromTime, DateTime toTime)
    {
        Guid reqId = Guid.NewGuid();

        lock (stateLock)
        {
            fragmentsRequestId = reqId;
            ThreadWrapper.Run(delegate (ThreadArgs threadArgs)
            {
                List<VideoFragment> videoFragments = null;
                try
                {
                    AuthInfo authInfo = GetAuthInfo();

                    // Authentication is resolved on the worker thread, so it reflects the user at
                    // the time the search runs.
                    videoFragments = receiverFabric.CreateFragmentsReceiver(authInfo).GetOriginalFragments(sourceId, fromTime, toTime, 100000, authInfo);
                }
                catch (ThreadInterruptedException)
                {
                    // Returning here still runs the finally block, so an interrupted search that
                    // is still current reports an empty list.
                    return;
                }
                catch (ThreadAbortException)
                {
                    return;
                }
                catch (Exception exc)
                {
                    // A failed search is logged and leaves videoFragments null; the event then
                    // carries an empty list.
                    LogHost.LogException(exc, "");
                }
                finally
                {
                    // The id check is done under the lock, but the event is raised outside it so
                    // handlers cannot block the player's other calls.
                    bool needEvent = false;

                    lock (stateLock)
                    {
                        if (reqId == fragmentsRequestId)
                        {
                            needEvent = true;
                        }
                    }

                    if (needEvent)
                    {
                        RaiseFragmentsFound(fromTime, toTime, videoFragments ?? new List<VideoFragment>());
                    }
                }
            }, "FindFragments", System.Threading.ThreadPriority.BelowNormal, ThreadUtils.ThreadMaxStackSize);
        }
    }
    #endregion

    #region Private methods

    /// <summary>
    /// Uses the player's own user first, then the client's current user, and finally credentials
    /// built from two empty strings.
    /// </summary>
    private AuthInfo GetAuthInfo()
    {
        if (_user != null)
        {
            return _user.GetAuthInfo();
        }
        else if (ClientServer.CurrentUser != null)
        {
            return ClientServer.CurrentUser.GetAuthInfo();
        }
        else
        {
            return AuthInfo.CreateFromStrings("", "");
        }
    }



    /// <summary>
    /// Frames from an older request are dropped. Only picture frames with a payload replace the
    /// stored last frame. Every matching frame, picture or not, is raised outside the lock.
    /// </summary>
    private void OnRequestNextFrames(FrameRequestDataWithLink frame)
    {
        lock (stateLock)
        {
            if (frame.reqId != requestId)
            {
                return;
            }
            if (frame.frame != null && frame.frame.FrameWrapper.FrameType == FrameTypes.Picture)
            {
                LastFrameWithReqIdEx.SetObject(frame);
            }
        }

        RaiseFrameDelivered(frame);
    }

    /// <summary>
    /// Same filtering as OnRequestNextFrames; it serves the real-rate distributor used by Play.
    /// </summary>
    private void OnFramesCache(FrameRequestDataWithLink frame)
    {
        lock (stateLock)
        {
            if (frame.reqId != requestId)
            {
                return;
            }
            if (frame.frame != null && frame.frame.FrameWrapper.FrameType == FrameTypes.Picture)
            {
                LastFrameWithReqIdEx.SetObject(frame);
            }
        }

        RaiseFrameDelivered(frame);
    }

    /// <summary>
    /// Checks the wrapper's own FrameType rather than the inner frame, and reports through
    /// FrameDropped rather than FrameDelivered.
    /// </summary>
    private void OnSoftwareSynchronizationNewFrame(FrameRequestDataWithLink frame)
    {
        lock (stateLock)
        {
            if (frame.reqId != requestId)
            {
                return;
            }
            if (frame.FrameType == FrameTypes.Picture)
            {
                LastFrameWithReqIdEx.SetObject(frame);
            }
        }

        RaiseFrameDropped(frame);
    }


    /// <summary>
    /// Resolves the start link from the stored last frame, or from frameTime when it is given. For
    /// example, with frameTime at 10:00:05 and isIFrame true, a synthetic picture frame at 10:00:05
    /// is built; keyFrameLink is its link and entryFrameLink is a new link with the same timestamp.
    /// With no stored frame and no frameTime, both links stay null.
    /// </summary>
    private void GetFrameLinks(bool isIFrame, DateTime? frameTime, out FrameLink keyFrameLink, out FrameLink entryFrameLink)
    {
        keyFrameLink = null;
        entryFrameLink = null;

        var last = LastFrameWithReqIdEx.GetObjectCopy();
        try
        {

            if (frameTime != null)
            {
                // The copy is disposed before being replaced; the finally block then disposes the
                // synthetic frame.
                last?.Dispose();
                last = new FrameRequestDataWithLink(requestId, FrameTypes.Picture, null, new FrameLink(sourceId, frameTime.Value, null), null);
            }

            if (last != null && last.Link != null)
            {
                // A stored frame that is not a picture keeps only its timestamp, rebuilt into a
                // new link for this source.
                keyFrameLink = last.FrameType == FrameTypes.Picture ? last.Link : new FrameLink(sourceId, last.Link.timestmp, null);
                if (isIFrame)
                {
                    entryFrameLink = new FrameLink(sourceId, keyFrameLink.timestmp, null);
                }
            }
        }
        finally
        {
            last?.Dispose();
        }
    }
    #endregion

    // Fields
    #region Fields
    private IFramesReceiverFactory receiverFabric;
    /// <summary>
    /// Compared against the requested mode to decide whether the receiver is restarted or reused.
    /// </summary>
    private ArchiveFrameReceiverAction currentAction;
    /// <summary>
    /// Only frames carrying this id pass the callbacks; each restart replaces it, which silences
    /// the previous receiver's output.
    /// </summary>
    private Guid requestId;
    /// <summary>
    /// Tracks only the latest FindFragments call and is separate from requestId, so frame playback
    /// and fragment searches do not cancel each other.
    /// </summary>
    private Guid fragmentsRequestId;
    private ServerUrls serverUrlsOverride;
    private bool _disableOldArchive;

    /// <summary>
    /// At most one receiver runs at a time; every mode change disposes it under stateLock before a
    /// new one is assigned.
    /// </summary>
    IArchiveFramesReceiver currentReceiver;
    /// <summary>
    /// Updated by FindVideoFrame, FindVideoFrameEx and Play; RequestNextFrames and GetNextFrames
    /// build their parameters in local variables instead.
    /// </summary>
    private ArchiveFramesReceiverParams receiverParams;
    #endregion

}
