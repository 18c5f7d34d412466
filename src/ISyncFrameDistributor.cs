using System;

/// <summary>
/// Synchronous frame pull: autoLock picks the locking behaviour of the call, and the overload waits
/// up to the given number of milliseconds.
/// </summary>
public interface ISyncFrameDistributor : IDisposable
{
    IFrameMetadata GetFrame(bool autoLock = true);
    IFrameMetadata GetFrame(int millisecondsTimeout);
}
