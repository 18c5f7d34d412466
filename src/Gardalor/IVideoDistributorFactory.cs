/*
 * Factory for decoded-video distributors fed by a raw frames provider. It also resolves a
 * per-channel frame source and exposes an IChannelEvents capabilities object.
 */
namespace Gardalor
{
    using Gardalor.DecodingProviding;
    using Gardalor.RealTimeFrameProviding;
    using System;

    public interface IVideoDistributorFactory
    {
        /// <summary>
        /// Both create methods take the same render size, stream type, rotation, extra decoding
        /// info and IPP scale quality; this one yields direct-view frame sources.
        /// </summary>
        IDecodedVideoDistributor<IDirectViewFrameSource> CreateGpuVideoDistributor(IRawFramesProvider rawFramesProvider, Int32Size renderSize, StreamTypes requestStreamType, Gardalor.Config.RotationModes rotationMode, AdditionalDecodingInfo additionalDecodingInfo, IppScaleQuality scaleQuality);
        /// <summary>
        /// Same inputs as the GPU variant, but it distributes pixel frames.
        /// </summary>
        IDecodedVideoDistributor<IPixelFrame> CreateSharedMemoryVideoDistributor(IRawFramesProvider rawFramesProvider, Int32Size renderSize, StreamTypes requestStreamType, Gardalor.Config.RotationModes rotationMode, AdditionalDecodingInfo additionalDecodingInfo, IppScaleQuality scaleQuality);
        /// <summary>
        /// The boolean chooses whether the channel's main stream is used.
        /// </summary>
        IChannelFrameSource GetFrameSource(Guid channelId, bool useMainStream);

        IChannelEvents Capabilities { get ; }
    }
}
