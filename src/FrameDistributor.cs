/*
 * Abstract sender of server frames: subclasses queue or forward each frame, and Dispose just calls
 * Shutdown.
 */
using System;

/// <summary>
/// Пересыльщик кадров из сервера.
/// </summary>
public abstract class FrameDistributor: IDisposable {
  public abstract void EnqueueFrame(ArchiveFrame frameWithReqId);

  public abstract bool CanAcceptFrame { get; }

  public abstract bool IsDraining { get; set; }

  public abstract void Start();

  public abstract void Shutdown();

  public void Dispose() {
    Shutdown();
  }
}
