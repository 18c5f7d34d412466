using System;
using System.Threading;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

public abstract class ThrottledFrameDistributor: FrameDistributor {
  protected readonly DataQueue<ArchiveFrame> frameQueue = new DataQueue<ArchiveFrame>(2048, false, false);
  protected readonly int maxFrames;
  private readonly RateLimiter _spaceTicker;

  public override bool CanAcceptFrame {
    get {
      int limit1 = _spaceTicker.GetAllowance();
      // A frame is refused when more than 512 items of any kind are queued, or when queued Picture
      // frames exceed the current allowance. The allowance starts at 1 and grows linearly to
      // maxBufferSize over 10 s, so a new distributor buffers only a few frames at first.
      if (frameQueue.Count > 512 ||
                frameQueue.PositiveConditionCount(
                  fr => fr?.FrameType == FrameTypes.Picture)
                > limit1) {
        return false;
      }
      return true;
    }
  }

  protected ThrottledFrameDistributor(int maxBufferSize) {
    maxFrames = maxBufferSize;
    // A full allowance is reached 10000 ms after the first call to GetAllowance.
    _spaceTicker = new RateLimiter(maxBufferSize, 10000);
  }

  public override void EnqueueFrame(ArchiveFrame frameWithReqId) {
    if (frameWithReqId == null)
      throw new ArgumentNullException("frameWithReqIdEx");

    // A filtered clone is queued, not the caller's frame, so the queue owns what it later
    // disposes.
    frameQueue.Enqueue(frameWithReqId.FilteredClone());
  }

  private class RateLimiter {
    private readonly int _fullSpace;
    private readonly int _noSpaceTimeMs;
    private int _noSpaceTickCount;

    public RateLimiter(int fullSpace, int noSpaceTimeMs = 10000) {
      _fullSpace = fullSpace;
      _noSpaceTimeMs = noSpaceTimeMs;
    }

    public int GetAllowance() {
      int tickCount = Environment.TickCount;
      // The start tick is taken on the first call, and taken again if TickCount appears to go
      // backwards, which happens when the signed tick counter wraps. A start value of exactly 0 is
      // indistinguishable from "unset" and is also replaced.
      if (_noSpaceTickCount == 0 || _noSpaceTickCount > tickCount) {
        _noSpaceTickCount = tickCount;
      }
      int tickCountDiff = tickCount - _noSpaceTickCount;

      int space = _getNewSpace(tickCountDiff);

      return space;
    }

    private int _getNewSpace(int tickCountDiff) {
      int space = _fullSpace;
      if (tickCountDiff < _noSpaceTimeMs) {
        // Linear ramp. With fullSpace 100 and noSpaceTime 10000: after 2500 ms, 100 * (1 -
        // 7500/10000) = 25; from 10000 ms on it stays at 100.
        space = (int) (_fullSpace * (1- (_noSpaceTimeMs - tickCountDiff) / (double)_noSpaceTimeMs));
      }
      // Never returns less than 1, so at least one picture may always be queued, even at the first
      // instant or with maxBufferSize of 0 or below.
      if (space < 1) {
        space = 1;
      }
      return space;
    }
  } 
}

public class RealRateDistributor: ThrottledFrameDistributor {
  protected volatile bool stopRequested;
  readonly double _speed;
  readonly bool _isForward;
  protected Action<ArchiveFrame> frameConsumer;
  readonly int _averageRealRateTimeMs;
  volatile bool _isDraining;

  public override bool IsDraining {
    get { return _isDraining; }
    set { _isDraining = value; }
  }

  public RealRateDistributor(double speed, bool isForward, int maxBufferSize, Action<ArchiveFrame> sendFrame, int averageRealRateTimeMs = 1000): base(maxBufferSize) {
    _speed = speed;
    _isForward = isForward;
    frameConsumer = sendFrame;
    _averageRealRateTimeMs = averageRealRateTimeMs;
  }

  public override void Start() {
    Gardalor.Util.ThreadUtils.StartThread(SendThread, $"ArchiveFramesDistributorQueueRealrate: creationTimeUtc={DateTime.UtcNow:o}");
  }

  public override void Shutdown() {
    stopRequested = true;
    frameConsumer = null;
  }

  void SendThread() {
    ArchiveFrame frame = null;
    try {
      // The clock maps frame timestamps onto wall time at the given speed and direction; each
      // Picture is delayed until its scheduled moment.
      FrameClock rateControl = new FrameClock(_speed, _isForward, _averageRealRateTimeMs, -800d, true);
      while (!stopRequested) {
        bool wasSentNullIframe = false;
        if (frame != null) {
          if (frame.FrameType == FrameTypes.Picture) {
            var realFrame = frame.frame;
            if (realFrame != null) {
              int delayMs = (int) rateControl.GetPeriodToWaitTillCurrentTime(realFrame.FrameWrapper.TimeStamp);
              if (delayMs > 0)
                Thread.Sleep(delayMs);
            }else {
              // A Picture with no payload is still passed to the consumer. During draining, the
              // loop stops right after it.
              wasSentNullIframe = true;
            }
          }

          // Checked again after the sleep, because Shutdown may arrive while waiting; the pending
          // frame is then disposed in finally.
          if (stopRequested) break;
          // Copied to a local because Shutdown nulls the field from another thread.
          var distributeMethod = frameConsumer;
          distributeMethod?.Invoke(frame);
          frame.Dispose();
          frame = null;
        }
        
        // Независимо от кадров.
        if (stopRequested) break;
        if (wasSentNullIframe && IsDraining) break;
        // The bounded wait lets the loop see stopRequested at least every 500 ms.
        frame = frameQueue.Dequeue(500);
        
        if (frame == null && IsDraining) { // Очередь закончилась.
          // "Пытаюсь взять последний кадр еще раз в течение 100 возможно момент переключения на live.
          frame = frameQueue.Dequeue(100);
          if (frame == null)
            break;
        }
      }
    }catch (Exception exc) {
      ErrorLogger.LogError(exc, "ddsfffпрkkgfgdf,dfggf");
    }finally {
      if (frame != null)
        frame.Dispose();
      // On any exit the queue is emptied so frames left in it are not kept alive after the thread
      // ends.
      frameQueue.Clear();
    }
  }
}

public class PullFrameDistributor: ThrottledFrameDistributor {
  volatile bool _isDraining;

  public override bool IsDraining {
    get { return _isDraining; }
    set { _isDraining = value; }
  }

  public PullFrameDistributor(int maxBufferSize) : base(maxBufferSize) {
  }

  public ArchiveFrame PullFrame(int timeoutMs) {
    try {
      // While draining, Dequeue is called without a timeout.
      if (IsDraining)
        return frameQueue.Dequeue();
      else
        return frameQueue.Dequeue(timeoutMs);
    }catch (System.Threading.ThreadInterruptedException) {}catch (System.Threading.ThreadAbortException) {}catch (Exception exc) {
      ErrorLogger.LogError(exc, "dfdgddsfffпрkkgfgdf,dfggf");
    }
    return null;
  }

  public override void Start() {
  }

  public override void Shutdown() {
    // Pull mode has no thread, so shutting down only empties the queue.
    frameQueue.Clear();
  }
}

public class QueuedFrameDistributor: ThrottledFrameDistributor {
  protected volatile bool stopRequested;
  readonly DataQueue<object> _liveTimer;
  protected Action<ArchiveFrame> frameConsumer;
  volatile bool _isDraining;

  public override bool IsDraining {
    get { return _isDraining; }
    set { _isDraining = value; }
  }

  public QueuedFrameDistributor(int liveTimerLength, int maxBufferSize, Action<ArchiveFrame> sendFrame): base(maxBufferSize) {
    // Each Signal enqueues one tick. The tick queue is bounded by liveTimerLength, which limits
    // how many ticks can accumulate ahead of the sender.
    _liveTimer = new DataQueue<object>(liveTimerLength, false, false);
    frameConsumer = sendFrame;
  }

  /// <summary>
  /// Вызывается с нужной частотой, т.о. обеспечивается нужная скорость воспроизведения.
  /// </summary>
  public void Signal() {
    _liveTimer.Enqueue(new object());
  }

  public override void Start() {
    Gardalor.Util.ThreadUtils.StartThread(SendThread, "");
  }

  public override void Shutdown() {
    stopRequested = true;
    frameConsumer = null;
  }

  void SendThread() {
    ArchiveFrame frame = null;
    try {
      while (!stopRequested) {
        // One tick releases frames until one Picture has been delivered. Non-picture frames in
        // between go out on the same tick, so the rate of Signal calls sets the video frame rate.
        var getTick = _liveTimer.Dequeue(500);

        if (getTick == null) continue;

        while (!stopRequested) {
          bool wasSentNullIframe = false;
          if (frame != null) {
            if (frame.FrameType == FrameTypes.Picture && frame.frame == null) {
              wasSentNullIframe = true;
            }

            if (stopRequested) return;
            try {
              var distributeMethod = frameConsumer;
              // With no consumer, because Shutdown has run, the frame is disposed without being
              // counted, and the loop keeps taking frames until stopRequested is seen.
              if (distributeMethod != null) {
                distributeMethod(frame);
                // break exits only the inner loop; the finally still disposes the frame before the
                // next tick is awaited.
                if (frame.FrameType == FrameTypes.Picture) break;
              }
            } finally {
              frame.Dispose();
              frame = null;
            }
          }

          // Независимо от кадров.
          if (stopRequested) return;
          if (wasSentNullIframe && IsDraining) return;
          else frame = frameQueue.Dequeue(500);

          if (frame == null && IsDraining) { // Очередь закончилась.
            // "Пытаюсь взять последний кадр еще раз в течение 100 возможно момент переключения на live.
            frame = frameQueue.Dequeue(100);
            if (frame == null)
              return;
          }
        }
      }
    }catch (Exception exc) {
      ErrorLogger.LogError(exc, "dfddsfffпрkkgfgdf,dfggf");
    }finally {
      if (frame != null)
        frame.Dispose();
      frameQueue.Clear();
    }
  }
}

public class DirectFrameDistributor: FrameDistributor {
  public override bool CanAcceptFrame {
    get { return true; }
  }

  volatile bool _isDraining;

  public override bool IsDraining {
    get { return _isDraining; }
    set { _isDraining = value; }
  }

  Action<ArchiveFrame> _sendFrame;

  public DirectFrameDistributor(Action<ArchiveFrame> sendFrame) {
    _sendFrame = sendFrame;
  }

  public override void EnqueueFrame(ArchiveFrame frameWithReqId) {
    // While draining, frames are dropped rather than forwarded. No queue exists, so CanAcceptFrame
    // is always true and delivery happens on the caller's thread.
    if (IsDraining)
      return;

    _sendFrame?.Invoke(frameWithReqId);
  }

  public override void Start() {}

  public override void Shutdown() {
    _sendFrame = null;
  }
}
