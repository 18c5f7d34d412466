using System;
using Gardalor;

public abstract class ThrottledFrameDistributor: FrameDistributor {
  protected readonly DataQueue<ArchiveFrame> frameQueue = new DataQueue<ArchiveFrame>(2048, false, false);
  protected readonly int maxFrames;
  private readonly RateLimiter _spaceTicker;

  public override bool CanAcceptFrame {
    get {
      int allowance = _spaceTicker.GetAllowance();
      // A frame is refused when more than 512 items of any kind are queued, or when queued Picture
      // frames exceed the current allowance. The allowance starts at 1 and grows linearly to
      // maxBufferSize over 10 s, so a new distributor buffers only a few frames at first.
      if (frameQueue.Count > 512 ||
                frameQueue.PositiveConditionCount(
                  fr => fr?.FrameType == FrameTypes.Picture)
                > allowance) {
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

      return _getNewSpace(tickCountDiff);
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
