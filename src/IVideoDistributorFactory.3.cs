/*
 * Factory for decoded video distributors fed by a raw frames provider: one yields shared-memory
 * frames and the other GPU IDirectViewSource items. Both take the same render size, stream type,
 * rotation, extra decoding info and scale quality. It also returns StreamInfo for a channel, live
 * or archive, and exposes a Configuration event source.
 */
using System;

public interface IVideoDistributorFactory
{
    Gardalor.DecodingProviding.IDecodedVideoDistributor<ISharedMemoryVideoFrame> CreateSharedMemoryVideoDistributor(Gardalor.RealTimeFrameProviding.IRawFramesProvider rawFramesProvider, Int32Size renderSize, Gardalor.StreamTypes requestStreamType, Gardalor.Config.RotationModes rotationMode, Gardalor.DecodingProviding.AdditionalDecodingInfo additionalDecodingInfo, Gardalor.IppScaleQuality scaleQuality);
    Gardalor.DecodingProviding.IDecodedVideoDistributor<IDirectViewSource> CreateGpuVideoDistributor(Gardalor.RealTimeFrameProviding.IRawFramesProvider rawFramesProvider, Int32Size renderSize, Gardalor.StreamTypes requestStreamType, Gardalor.Config.RotationModes rotationMode, Gardalor.DecodingProviding.AdditionalDecodingInfo additionalDecodingInfo, Gardalor.IppScaleQuality scaleQuality);
    StreamInfo GetStreamInfo(Guid channelId, bool isArchive);
    IEventSource Configuration { get; }
}
