/*
 * Disposable; two GetFrame overloads take either a restart flag defaulting to true or a header
 * count.
 */
using System;
using Gardalor.RealTimeFrameProviding;

public interface ISyncDistributor : IDisposable
{
    IFrameMetadata GetFrame(bool restartCapturing = true);
    IFrameMetadata GetFrame(int reserveHeadersNum);
}
