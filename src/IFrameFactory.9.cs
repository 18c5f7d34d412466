/*
 * Service that builds and converts frames and their helpers. It makes raw frames from encoded data
 * or bytes and decoded frames from bytes, converts pixel formats, crops frames, and creates sound
 * encoder objects. It also creates frame buffers and CPU decoding distributors fed by a raw frame
 * provider.
 */
using System.Windows;
using Gardalor;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Sound;

#pragma warning disable 1591
#pragma warning disable 1591
public interface IFrameFactory :
    IService
{
    RawFrameWrapper CreateRawFrame(FrameTypes ft, FrameEncodingFormats ef, ReusableArray<byte> undecData);

    ISoundEncoderFabric CreateSoundEncoderFabric();

    ISoundFragmentProvider CreateEncoderFactory();

    IDecodedFrame2 CreateFrameFromBytes(byte[] data, int width, int height);

    IImageFrame ConvertFrame(IReferencedImage image, IImageFrame target, McPixelFormats pixelFormat);

    IRawFrame CreateRawFrameFromBytes(byte[] data, int width, int height);

    IDecodedFrame2 CropFrame(IDecodedFrame2 frame, Int32Rect rect);

    /// <summary>
    /// This overload also takes a target size, unlike the one above that only takes the rectangle.
    /// </summary>
    IDecodedFrame2 CropFrame(IDecodedFrame2 frame, Int32Rect rect, System.Drawing.Size size);

    /// <summary>
    /// isShared defaults to false, so a plain call asks for an unshared buffer.
    /// </summary>
    IFrameDecoder CreateFrameBuffer(bool isShared = false);

    /// <summary>
    /// The async and sync distributors take the same arguments; they differ only in the source type
    /// they return.
    /// </summary>
    IDecodedFrameSource CreateCpuAsyncDistributor(IRawFramesProvider rawFramesProvider, ChannelStreamTypes channelStreamType, DecodingSubscriptionInfo subscriber);

    ISyncDecodedFrameSource CreateCpuSyncDistributor(IRawFramesProvider rawFramesProvider, ChannelStreamTypes channelStreamType, DecodingSubscriptionInfo subscriber);
}
#pragma warning restore 1591
