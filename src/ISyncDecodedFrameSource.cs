using System;

/// <summary>
/// A decoding distributor that hands decoded frames to its caller on request
/// (IFrameFactory.CreateCpuSyncDistributor); IDecodedFrameSource is its raising counterpart.
/// </summary>
public interface ISyncDecodedFrameSource : IDisposable
{
}
