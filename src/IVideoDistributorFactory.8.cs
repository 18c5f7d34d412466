/*
 * Builds decoded-video distributors from a raw frame provider with render size, stream type,
 * rotation, extra decoding info and scale quality. One distributor yields bitmap frames and one
 * yields GPU-decoded frames. Channel requests open by id with a scaled-frame flag.
 */
using Gardalor.Config;
using Gardalor.DecodingProviding;
using Gardalor.RealTimeFrameProviding;
using System;

public interface IVideoDistributorFactory
{
    IDecodedVideoDistributor<IBitmapFrame> CreateSharedMemoryVideoDistributor(IRawFramesProvider rawFramesProvider, FrameSize renderSize, StreamTypes requestStreamType, RotationModes rotationMode, AdditionalDecodingInfo additionalDecodingInfo, IppScaleQuality scaleQuality);

    IDecodedVideoDistributor<IGpuDecodedFrame> CreateGpuVideoDistributor(IRawFramesProvider rawFramesProvider, FrameSize renderSize, StreamTypes requestStreamType, RotationModes rotationMode, AdditionalDecodingInfo additionalDecodingInfo, IppScaleQuality scaleQuality);

    /// <summary>
    /// Returns an IEventSubscription for the channel.
    /// </summary>
    IEventSubscription OpenChannelRequest(Guid channelId, bool useScaledFrame);

    /// <summary>
    /// Distributors are exposed as an IGuidEventSource rather than a collection.
    /// </summary>
    IGuidEventSource Distributors { get; }
}
