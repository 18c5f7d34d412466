/*
 * Adapts an archive frame receiver to one display slot. The constructor registers three base-class
 * callbacks, which forward delivered frames, dropped frames and found fragment lists to subscriber
 * delegates, each call prefixed with the slot's placeIndex. Subscribers attach and detach through
 * lock-free helpers, so this can happen on any thread while callbacks fire. Dispose empties every
 * subscriber list before disposing the base.
 */
using Gardalor.Archiving;
using Gardalor.NewArchive;
using System;
using System.Collections.Generic;
using System.Threading;

internal class PlaceArchiveFrameReceiver : ArchiveFramesReceiverV2, IDisposable, IArchiveNavigator
{
    /// <summary>
    /// Each field holds an immutable multicast delegate that the helpers replace as a whole; null
    /// means no subscribers.
    /// </summary>
    private Action<int, Guid, FrameRequestDataWithLink> frameHandlers;
    private Action<int, Guid, FrameRequestDataWithLink> lastFrameHandlers;
    private Action<int, Guid, DateTime, DateTime, List<VideoFragment>> fragmentsHandlers;
    private int placeIndex;
    private bool isRunning;

    public PlaceArchiveFrameReceiver(IFramesReceiverFactory archiveFramesReceiverFabric, Guid srcId, int placeIndex, Gardalor.Config.User user = null) : 
        base(archiveFramesReceiverFabric, srcId, user, null, false)
    {
        // IsActive reports this flag, so a new receiver reads as active.
        m_notifyPresentation = true;
        isRunning = true;
        this.placeIndex = placeIndex;

        AddFragmentsFound(ArchiveFramesReceiverNew_OnCarvedNotify);
        // Dropped-frame notifications go to the last-frame subscribers, not the frame subscribers.
        AddFrameDropped(ArchiveFramesReceiverNew_OnLastFrameNotifyEx);
        AddFrameDelivered(ArchiveFramesReceiverNew_OnCarvedNotifyEx);
    }

    public void SubscribeFrame(Action<int, Guid, FrameRequestDataWithLink> handler)
    {
        AddHandler(ref frameHandlers, handler);
    }

    public void UnsubscribeFrame(Action<int, Guid, FrameRequestDataWithLink> handler)
    {
        RemoveHandler(ref frameHandlers, handler);
    }

    public void SubscribeLastFrame(Action<int, Guid, FrameRequestDataWithLink> handler)
    {
        AddHandler(ref lastFrameHandlers, handler);
    }

    public void UnsubscribeLastFrame(Action<int, Guid, FrameRequestDataWithLink> handler)
    {
        RemoveHandler(ref lastFrameHandlers, handler);
    }

    public void SubscribeFragments(Action<int, Guid, DateTime, DateTime, List<VideoFragment>> handler)
    {
        AddHandler(ref fragmentsHandlers, handler);
    }

    public void UnsubscribeFragments(Action<int, Guid, DateTime, DateTime, List<VideoFragment>> handler)
    {
        RemoveHandler(ref fragmentsHandlers, handler);
    }

    public bool IsActive()
    {
        return m_notifyPresentation;
    }

    public bool IsRunning()
    {
        return isRunning;
    }

    public override void Dispose()
    {
        // Subscribers are cleared first; any callback that arrives afterward finds a null field
        // and does nothing.
        frameHandlers = null;
        lastFrameHandlers = null;
        fragmentsHandlers = null;
        base.Dispose();
    }

    public FrameRequestDataWithLink FindPreviousFrame(bool inCurrentThread, double time, bool isLightNessNeeded, bool isHorizonTalMirrorEnabled, int width, int height, Guid reqId, SearchTypes searchDirectionbFlags = SearchTypes.Nearest, DateTime? syncTime = null, bool isFixedTime = false, bool isResponseTimeOptimized = false, bool isExactOffsetMatchNeeded = false)
    {
        return null;
    }

    public void SeekBefore(FrameRequestDataWithLink image)
    {
        RaiseFrameDelivered(image);
    }

    public FrameRequestDataWithLink GetFirstFrame()
    {
        // Reads the frame that SeekTo stores.
        return LastFrameWithReqIdEx.GetObjectCopy();
    }

    public void SeekTo(FrameRequestDataWithLink value)
    {
        LastFrameWithReqIdEx.SetObject(value);
    }


    void ArchiveFramesReceiverNew_OnCarvedNotifyEx(Guid reqId, FrameRequestDataWithLink frame)
    {
        // The ?. operator reads the field once, so a concurrent unsubscribe or Dispose cannot null
        // it between the check and the call.
        frameHandlers?.Invoke(placeIndex, reqId, frame);
    }

    void ArchiveFramesReceiverNew_OnLastFrameNotifyEx(Guid reqId, FrameRequestDataWithLink frame)
    {
        lastFrameHandlers?.Invoke(placeIndex, reqId, frame);
    }

    void ArchiveFramesReceiverNew_OnCarvedNotify(Guid srcGuid, DateTime reqTime, DateTime realTime,
                                                                              List<VideoFragment> actualFragmentsSummary)
    {
        fragmentsHandlers?.Invoke(placeIndex, srcGuid, reqTime, realTime, actualFragmentsSummary);
    }

    private static void AddHandler<T>(ref T field, T handler) where T : class
    {
        T current = field;
        T seen;
        do
        {
            seen = current;
            T combined = (T)(object)Delegate.Combine((Delegate)(object)seen, (Delegate)(object)handler);
            // CompareExchange stores combined only if the field still equals seen. Otherwise it
            // returns the newer value, and the loop retries with it. For example, two threads both
            // read null and add A and B. One wins, the other sees current != seen, combines onto
            // A, and both handlers remain.
            current = Interlocked.CompareExchange(ref field, combined, seen);
        } while (current != seen);
    }

    private static void RemoveHandler<T>(ref T field, T handler) where T : class
    {
        T current = field;
        T seen;
        do
        {
            seen = current;
            // Delegate.Remove drops the last occurrence of handler. A handler that is not present
            // leaves the list unchanged, and removing the only handler yields null.
            T remaining = (T)(object)Delegate.Remove((Delegate)(object)seen, (Delegate)(object)handler);
            current = Interlocked.CompareExchange(ref field, remaining, seen);
        } while (current != seen);
    }
}
