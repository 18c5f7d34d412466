/*
 * Disposable distributor that opens a stream using either a wait flag or an integer timeout.
 */
using System;

public interface ISyncDistributor : IDisposable
{
    IFrameMetadata OpenStream(bool wait = true);

    IFrameMetadata OpenStream(int timeout);
}
