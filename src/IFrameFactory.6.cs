/*
 * Service that builds frame-related objects. It makes raw frames from a frame type, an encoding
 * and undecoded bytes, and images or encoded frames from byte arrays with dimensions. It also
 * crops images, converts referenced images into shared frames of a given pixel format, and creates
 * audio buffers, sound encoder factories and frame builders. Finally it creates CPU frame
 * distributors bound to a raw frame provider, a stream type and a subscriber.
 */
using System.Windows;
using Gardalor;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Sound;

public interface IFrameFactory : IService
{
    RawFrameWrapper CreateRawFrame(FrameTypes ft, FrameEncodingFormats ef, ReusableArray<byte> undecData);

    ISoundEncoderFabric CreateSoundEncoderFabric();

    FrameBuilder CreateFrameBuilder();

    FrameImage CreateImage(byte[] data, int width, int height);

    ISharedVideoFrame ConvertToSharedFrame(IReferencedImage image, ISharedVideoFrame target, McPixelFormats pixelFormat);

    IDecodedFrame CreateEncodedFrame(byte[] data, int width, int height);

    FrameImage CropFrame(FrameImage frame, Int32Rect rect);

    /// <summary>
    /// This overload also takes a target size alongside the crop rectangle.
    /// </summary>
    FrameImage CropFrame(FrameImage frame, Int32Rect rect, System.Drawing.Size size);

    AudioBuffer CreateAudioBuffer(bool shared = false);

    /// <summary>
    /// The async variant returns an AsyncFrameDistributor, while the sync variant returns an
    /// IFrameHandleSource from which callers acquire data views.
    /// </summary>
    AsyncFrameDistributor CreateCpuAsyncDistributor(IRawFramesProvider rawFramesProvider, ChannelStreamTypes channelStreamType, IFrameSubscriber subscriber);

    IFrameHandleSource CreateCpuSyncDistributor(IRawFramesProvider rawFramesProvider, ChannelStreamTypes channelStreamType, IFrameSubscriber subscriber);
}
