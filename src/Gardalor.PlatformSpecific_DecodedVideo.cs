/*
 * Declares factories for the decoding pipeline: raw frames from undecoded bytes, image buffers,
 * conversion and cropping, decoders, and CPU or GPU distributors that route frames from an
 * IRawFramesProvider to a subscriber. IVideoDistributorFactory builds distributors for a given
 * render size, stream type, rotation and scale quality.
 */
using System;
using Gardalor;
using Gardalor.DecodingProviding;
using Gardalor.RealTimeFrameProviding;
using Newtonsoft.Json;

public interface IFrameFactory : IService
{
    RawFrameWrapper CreateRawFrame(FrameTypes ft, FrameEncodingFormats ef, ReusableArray<byte> undecData);
    Gardalor.Sound.ISoundEncoderFabric CreateSoundEncoderFabric();
    ISoundFragmentProvider CreateFrameBufferPool();
    IFrameImage CreateFrameBuffer(byte[] bytes, int width, int height);
    /// <summary>
    /// Takes a target pooled frame alongside the source, so a caller can hand in an existing buffer
    /// for the converted image.
    /// </summary>
    IPooledFrame ConvertImage(IReferencedImage source, IPooledFrame target,
        McPixelFormats mcPixelFormat);
    IEncodedFrame CreatePixelBuffer(byte[] bytes, int width, int height);
    IFrameImage CropImage(IFrameImage source, System.Windows.Int32Rect rect);
    /// <summary>
    /// This overload also takes a Size used to scale the cropped region.
    /// </summary>
    IFrameImage CropImage(IFrameImage source, System.Windows.Int32Rect rect,
        System.Drawing.Size scale);

    /// <summary>
    /// supportParallelRun defaults to false, so callers get the non-parallel mode unless they ask
    /// for it.
    /// </summary>
    IMediaDecoder CreateFrameQueue(bool supportParallelRun = false);

    IDecodedFrameNotifier CreateCpuAsyncDistributor(IRawFramesProvider rawFramesProvider, Gardalor.IpDevices.ChannelStreamTypes channelStreamType, IFrameSubscriber subscriber);
    ISyncFrameDistributor CreateCpuSyncDistributor(IRawFramesProvider rawFramesProvider, Gardalor.IpDevices.ChannelStreamTypes channelStreamType, IFrameSubscriber subscriber);
}

public interface IVideoDistributorFactory
{
    IDecodedVideoDistributor<IPooledFrame> CreateSharedMemoryVideoDistributor(IRawFramesProvider rawFramesProvider, Int32Size renderSize, StreamTypes requestStreamType, Gardalor.Config.RotationModes rotationMode, AdditionalDecodingInfo additionalDecodingInfo, IppScaleQuality scaleQuality);
    IDecodedVideoDistributor<IDirectViewBufferSource> CreateGpuVideoDistributor(IRawFramesProvider rawFramesProvider, Int32Size renderSize, StreamTypes requestStreamType, Gardalor.Config.RotationModes rotationMode, AdditionalDecodingInfo additionalDecodingInfo, IppScaleQuality scaleQuality);

    IChannelFilter RequestFrameHandle(Guid guid, bool isPicturePriority);

    IItemRemovedNotifier DistributorSettings { get; }
}
