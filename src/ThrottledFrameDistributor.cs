/*
 * Three frame distributors that share an IsDraining flag. RealRateDistributor runs its own thread
 * from Start, which takes frames from the queue, sleeps so that picture frames follow the playback
 * clock, hands each one to the consumer and then disposes it. PullFrameDistributor has no thread,
 * and callers take frames with PullFrame. DirectFrameDistributor hands each frame on at once, on
 * the thread that enqueues it. Once draining, the queued distributors stop when their queue runs
 * dry, and the direct one drops frames.
 */
using System;
using System.Threading;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;


public class RealRateDistributor: ThrottledFrameDistributor {
  /// <summary>
  /// Set by Shutdown on another thread and polled by the send loop, hence volatile.
  /// </summary>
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
    // The loop copies this field into a local before invoking, so a frame still in flight after
    // shutdown is simply not delivered.
    frameConsumer = null;
  }

  void SendThread() {
    ArchiveFrame frame = null;
    try {
      FrameClock rateControl = new FrameClock(_speed, _isForward, _averageRealRateTimeMs, -800d, true);
      while (!stopRequested) {
        bool wasSentNullIframe = false;
        if (frame != null) {
          if (frame.FrameType == FrameTypes.Picture) {
            var realFrame = frame.frame;
            if (realFrame != null) {
              // The delay comes from the frame's timestamp on the clock; a zero or negative delay
              // means the frame is late and goes out at once.
              int delayMs = (int) rateControl.GetPeriodToWaitTillCurrentTime(realFrame.FrameWrapper.TimeStamp);
              if (delayMs > 0)
                Thread.Sleep(delayMs);
            }else {
              // A picture frame with no payload is still delivered, but while draining it ends the
              // loop.
              wasSentNullIframe = true;
            }
          }

          // Checked again after the sleep, so a shutdown during the wait delivers nothing.
          if (stopRequested) break;
          var distributeMethod = frameConsumer;
          distributeMethod?.Invoke(frame);
          // Frames are disposed right after the consumer returns, so consumers must copy anything
          // they keep.
          frame.Dispose();
          frame = null;
        }
        
        // Независимо от кадров.
        if (stopRequested) break;
        if (wasSentNullIframe && IsDraining) break;
        frame = frameQueue.Dequeue(500);
        
        // While draining, an empty 500 ms wait is followed by one more 100 ms try before the
        // thread exits.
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
      // Runs even after an exception: the undelivered frame is disposed and the queue is cleared.
      if (frame != null)
        frame.Dispose();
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
    // No thread to stop, so shutdown only drops the queued frames.
    frameQueue.Clear();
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
    // Frames are dropped while draining, without being disposed here.
    if (IsDraining)
      return;

    _sendFrame?.Invoke(frameWithReqId);
  }

  public override void Start() {}

  public override void Shutdown() {
    // After shutdown, EnqueueFrame does nothing because of the null-conditional call.
    _sendFrame = null;
  }
}
