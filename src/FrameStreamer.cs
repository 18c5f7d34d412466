/*
 * Moves frames from the base queue into a FrameReorderer in batches and hands them out in two
 * ways: on demand through FetchPicture and FetchSound, or from a background CancellableThread that
 * raises TimedFrameRaised or LoopFrameRaised. Every path goes through DequeueFrames, which stops a
 * batch at the first complete-or-no-frame entry, so the reorderer receives frames up to a frame
 * boundary. IsDraining is shared with the worker: it removes dequeue waits and lets the worker
 * exit once nothing complete is left. currentThread records the latest worker for StopThread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Gardalor.Util;

internal class FrameStreamer : QueuedFrameDistributorBase
{
    /// <summary>
    /// Read by the worker thread and by DequeueFrames while other threads may set it, hence
    /// volatile.
    /// </summary>
    private volatile bool isDraining;
    private readonly FrameReorderer frameReorderer;
    /// <summary>
    /// Only the most recently created worker is recorded; access goes through threadLock.
    /// </summary>
    private CancellableThread currentThread;

    private readonly int bufferCapacity;
    private readonly object threadLock = new object();

    public FrameStreamer(int bufferCapacity, FrameReorderer frameGetter)
        : base(bufferCapacity)
    {
        this.bufferCapacity = bufferCapacity;
        frameReorderer = frameGetter;
    }

    public override bool IsDraining
    {
        get { return isDraining; }
        set { isDraining = value; }
    }

    public event Action<FrameRequestDataWithLink> TimedFrameRaised;
    public event Action<FrameRequestDataWithLink> LoopFrameRaised;

    public override void Start()
    {
    }

    public override void Terminate()
    {
        // Clearing subscribers makes OnLoopFrame and OnTimedFrame no-ops for any worker that is
        // still running.
        TimedFrameRaised = null;
        LoopFrameRaised = null;
    }

    public FrameRequestDataWithLink GetFrame()
    {
        return frameReorderer.PeekLatest();
    }

    /// <summary>
    /// The first attempt dequeues without waiting; only if that yields nothing is a second attempt
    /// made that waits index/count per dequeue.
    /// </summary>
    public FrameRequestDataWithLink FetchPicture(int index)
    {
        FrameRequestDataWithLink frame = TryFetchPicture(index);
        if (frame != null)
            return frame;
        frame = TryFetchPicture(index, true);
        return frame;
    }

    public FrameRequestDataWithLink FetchSound(int index)
    {
        FrameRequestDataWithLink frame = TryFetchSound(index);
        if (frame != null)
            return frame;
        frame = TryFetchSound(index, true);
        return frame;
    }

    /// <summary>
    /// Raises a single frame and exits, because raiseOnlyLastFrame breaks after the first raise; no
    /// pacing is applied.
    /// </summary>
    public void StartLoop(bool raiseOnlyPicture, double speed)
    {
        CreateThread(token =>
        {
            RaiseFramesWorkFunc(token,
                raiseOnlyLastFrame: true,
                usePlayingTimeout: false,
                raiseOnlyPicture: raiseOnlyPicture,
                speed: speed,
                reduceFramesCount: true,
                onRaice: OnLoopFrame);
        }).Start();
    }

    /// <summary>
    /// Keeps raising frames until cancelled or drained, sleeping between pictures as FrameThrottle
    /// dictates.
    /// </summary>
    public void StartTimed(bool raiseOnlyPicture, double speed, bool reduceFramesCount)
    {
        CreateThread(token =>
        {
            RaiseFramesWorkFunc(token,
                raiseOnlyLastFrame: false,
                usePlayingTimeout: true,
                raiseOnlyPicture: raiseOnlyPicture,
                speed: speed,
                reduceFramesCount: reduceFramesCount,
                onRaice: OnTimedFrame);
        }).Start();
    }

    /// <summary>
    /// Like StartLoop, it raises one frame and exits without pacing, but it goes to
    /// TimedFrameRaised and the caller chooses reduceFramesCount.
    /// </summary>
    public void StartTimedLoop(bool raiseOnlyPicture, double speed, bool reduceFramesCount)
    {
        CreateThread(token =>
        {
            RaiseFramesWorkFunc(token,
                raiseOnlyLastFrame: true,
                usePlayingTimeout: false,
                raiseOnlyPicture: raiseOnlyPicture,
                speed: speed,
                reduceFramesCount: reduceFramesCount,
                onRaice: OnTimedFrame);
        }).Start();
    }

    /// <summary>
    /// The reference is swapped out under the lock and cancelled outside it. Cancelling only
    /// signals the token, so the worker stops at its next check and this call does not wait for it.
    /// </summary>
    public void StopThread()
    {
        CancellableThread thread;
        lock (threadLock)
        {
            thread = currentThread;
            currentThread = null;
        }

        if (thread != null)
            thread.Dispose();
    }

    public void FlushQueue()
    {
        // Takes at most the current queue length without waiting, and may stop sooner at a
        // complete-or-no-frame entry.
        DequeueFrames(frameQueue.Count);
    }

    private FrameRequestDataWithLink TryFetchPicture(int index, bool getLastFrames = false)
    {
        if (frameReorderer.HasReadyFrames())
        {
            // Example: with bufferCapacity 4 and a setting of at least 5, count is 5; a retry with
            // index 1000 then waits 200 per dequeue.
            var count = Math.Min(bufferCapacity + 1, ArchiveCacheSettings.FlushCacheFramesCount);
            var timeout = 0;
            if (getLastFrames) timeout = index / count;
            DequeueFrames(count, timeout);
        }

        if (frameReorderer.IsComplete())
        {
            // The copy is what the caller receives; the object from the reorderer is disposed on
            // leaving the using.
            using (var frame = frameReorderer.PeekLatest())
                return frame.CreateTypedCopy();
        }

        using (var localFrame = frameReorderer.CurrentFrame)
        {
            if (FrameExtensions.IsCompleteOrNoFrame(localFrame))
                return localFrame.CreateTypedCopy();
        }

        return null;
    }

    private FrameRequestDataWithLink TryFetchSound(int index, bool getLastFrames = false)
    {
        if (frameReorderer.HasReadyFrames())
        {
            var count = Math.Min(bufferCapacity + 1, ArchiveCacheSettings.FlushCacheFramesCount);
            var timeout = 0;
            if (getLastFrames) timeout = index / count;
            DequeueFrames(count, timeout);
        }

        // Sound fetching removes a frame with TakeFrame when the reorderer reports NeedsRecovery,
        // where pictures only peek.
        if (frameReorderer.NeedsRecovery())
        {
            using (var frame = frameReorderer.TakeFrame())
                return frame.CreateTypedCopy();
        }

        using (var localFrame = frameReorderer.CurrentFrame)
        {
            if (FrameExtensions.IsCompleteOrNoFrame(localFrame))
                return localFrame.CreateTypedCopy();
        }

        return null;
    }

    private void RaiseFramesWorkFunc(CancellationToken token,
        bool raiseOnlyLastFrame,
        bool usePlayingTimeout,
        bool raiseOnlyPicture,
        double speed,
        bool reduceFramesCount,
        Action<FrameRequestDataWithLink> onRaice)
    {
        try
        {
            var timer = new FrameThrottle(speed, raiseOnlyPicture, 1000d, -800d, true);

            while (!token.IsCancellationRequested)
            {
                if (frameReorderer.HasReadyFrames())
                {
                    // Example: 10 queued frames give a wait of 50 per dequeue, so one batch waits
                    // about 500 in total.
                    var count = Math.Max(frameQueue.Count, 1);
                    var timeout = 500 / count;
                    DequeueFrames(count, timeout);
                }

                // Busy-loops until the reorderer holds a complete frame; while draining it gives
                // up instead.
                if (!frameReorderer.IsComplete())
                {
                    if (IsDraining) break;
                    continue;
                }

                using (var frame = frameReorderer.PeekLatest())
                {
                    // Only picture frames are paced, so sound passes through without delay.
                    if (usePlayingTimeout &&
                        frame.FrameType == Gardalor.FrameTypes.Picture &&
                        frame.frame != null)
                    {
                        var delay = (int)timer.GetDelay(frame.frame.FrameWrapper.TimeStamp);
                        if (token.IsCancellationRequested)
                            break;

                        if (delay > 0)
                            Thread.Sleep(delay);
                    }

                    // reduceFramesCount is passed by reference, so a change made by ResolveFrame
                    // carries over to later iterations.
                    using (var raisingFrame = frameReorderer.ResolveFrame(frame, ref reduceFramesCount))
                    {
                        onRaice(raisingFrame);
                    }

                    if (raiseOnlyLastFrame)
                        break;
                }
            }
        }
        catch (Exception error)
        {
            LogHost.LogException(error, "RaiseFramesWorkFunc");
        }
    }

    private void DequeueFrames(int count, int timeout = 0)
    {
        // Holds copies so that each dequeued original can be disposed right away.
        var list = new List<FrameRequestDataWithLink>();
        try
        {
            for (int i = 0; i < count; i++)
            {
                // Draining is checked on every item, so a batch that began with waits stops
                // waiting as soon as draining starts.
                if (this.IsDraining) timeout = 0;
                using (var frame = frameQueue.Dequeue(timeout))
                {
                    if (frame == null) break;
                    list.Add(frame.CreateTypedCopy());
                    // Ends the batch at a frame boundary so AddFrames gets whole frames.
                    if (FrameExtensions.IsCompleteOrNoFrame(frame))
                        break;
                }
            }

            if (!list.Any())
                return;

            frameReorderer.AddFrames(list);
        }
        finally
        {
            // The copies are disposed once AddFrames returns, and also if it throws.
            foreach (var frame in list)
                frame.Dispose();
            list.Clear();
        }
    }

    private CancellableThread CreateThread(Action<CancellationToken> action)
    {
        var thread = new CancellableThread(action);
        // Records the thread but does not start it; callers start it themselves.
        lock (threadLock) currentThread = thread;
        return thread;
    }

    private void OnLoopFrame(FrameRequestDataWithLink frame)
    {
        if (LoopFrameRaised != null)
            LoopFrameRaised(frame);
    }

    private void OnTimedFrame(FrameRequestDataWithLink frame)
    {
        if (TimedFrameRaised != null)
            TimedFrameRaised(frame);
    }

    /// <summary>
    /// Runs one work function with its own CancellationTokenSource; disposing it cancels the token.
    /// </summary>
    private class CancellableThread : IDisposable
    {
        private readonly CancellationTokenSource tokenSource;
        private readonly Action<CancellationToken> workFunc;
        private bool disposed;

        public CancellableThread(Action<CancellationToken> workFunc)
        {
            this.workFunc = workFunc;
            tokenSource = new CancellationTokenSource();
        }

        public void Start()
        {
            // WorkFunc ignores the parameter it is given and reads the token from tokenSource
            // itself.
            ThreadWrapper.RunWithParameter(workFunc, WorkFunc, "ThreadWithCancellationToken", ThreadUtils.ThreadMaxStackSize);
        }

        public void Dispose()
        {
            // Repeated Dispose calls cancel only once.
            if (disposed) return;
            disposed = true;
            tokenSource.Cancel();
        }

        private void WorkFunc(object obj)
        {
            try
            {
                // Thread abort and interrupt end the work silently, while other exceptions are
                // logged.
                CancellationToken token = tokenSource.Token;
                workFunc(token);
            }
            catch (ThreadAbortException) { }
            catch (ThreadInterruptedException) { }
            catch (Exception e)
            {
                LogHost.LogException(e, "Exception was throwed in ThreadWithCancellationToken.WorkFunc");
            }
        }
    }
}
