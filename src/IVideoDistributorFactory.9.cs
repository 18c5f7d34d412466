/*
 * Builds decoded video distributors from a raw frame provider: one gives image frames through
 * shared memory, the other gives GPU direct-view frames. Both take the same render size, stream
 * type, rotation, extra decoding info and scale quality. GetChannelInfo returns a channel handle
 * for an id.
 */
using System;
using Gardalor;
using Gardalor.Config;
using Gardalor.DecodingProviding;
using Gardalor.RealTimeFrameProviding;

public interface IVideoDistributorFactory
{
    IDecodedVideoDistributor<IImageFrame> CreateSharedMemoryVideoDistributor(IRawFramesProvider rawFramesProvider, FrameSize renderSize, StreamTypes requestStreamType, RotationModes rotationMode, AdditionalDecodingInfo additionalDecodingInfo, IppScaleQuality scaleQuality);

    IDecodedVideoDistributor<IGpuDirectViewFrame> CreateGpuVideoDistributor(IRawFramesProvider rawFramesProvider, FrameSize renderSize, StreamTypes requestStreamType, RotationModes rotationMode, AdditionalDecodingInfo additionalDecodingInfo, IppScaleQuality scaleQuality);

    IChannelHandle GetChannelInfo(Guid channelId, bool flag);
}
