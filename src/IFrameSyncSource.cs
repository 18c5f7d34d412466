using System;

public interface IFrameSyncSource : IDisposable
{
    /// <summary>
    /// Waits for the first frame when waitForFrame is true; the overload below bounds that wait in
    /// milliseconds instead.
    /// </summary>
    IReferencedFrame Start(bool waitForFrame = true);
    IReferencedFrame Start(int timeoutMs);
}
