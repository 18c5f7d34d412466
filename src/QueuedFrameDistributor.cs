using System;
using Gardalor;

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
