/*
 * Service that creates the objects used around decoding. These include raw frames from a type,
 * encoding and reusable byte data, sound encoder and codec objects, and image and pixel buffers.
 * It also converts and crops images and creates device buffers. It can build async or sync CPU
 * distributors bound to a raw frame provider, stream type and subscriber.
 */
using Gardalor.PlatformInvoke;
using System.Drawing;
using System.Windows;
using Gardalor;
using Gardalor.Sound;

public interface IFrameFactory : Gardalor.IService
{
    Gardalor.RealTimeFrameProviding.RawFrameWrapper CreateRawFrame(Gardalor.FrameTypes ft, Gardalor.FrameEncodingFormats ef, Gardalor.ReusableArray<byte> undecData);
    ISoundEncoderFabric CreateSoundEncoderFabric();
    IFrameSoundProvider CreateFrameCodec();
    IFrameImage CreateImageBuffer(byte[] imageBytes, int width, int height);
    IBitmapFrame ConvertImage(Gardalor.IReferencedImage source, IBitmapFrame destination, Gardalor.McPixelFormats destFormat);
    IFrameData CreatePixelBuffer(byte[] pixelBuffer, int imageWidth, int imageHeight);
    IFrameImage CropImage(IFrameImage source, Int32Rect sourceRect);
    /// <summary>
    /// Same as the previous overload but adds a destination size for the cropped image.
    /// </summary>
    IFrameImage CropImage(IFrameImage source, Int32Rect sourceRect, System.Drawing.Size destSize);
    /// <summary>
    /// isMultythreaded defaults to false, so callers that omit it pass false to the implementation.
    /// </summary>
    IFrameDecoder CreateDeviceBuffer(bool isMultythreaded = false);
    IFrameDecoderNotifier CreateCpuAsyncDistributor(Gardalor.RealTimeFrameProviding.IRawFramesProvider rawFramesProvider, Gardalor.IpDevices.ChannelStreamTypes channelStreamType, IFrameSubscriber subscriber);

    /// <summary>
    /// Takes the same arguments as CreateCpuAsyncDistributor but returns an ISyncDistributor.
    /// </summary>
    ISyncDistributor CreateCpuSyncDistributor(Gardalor.RealTimeFrameProviding.IRawFramesProvider rawFramesProvider, Gardalor.IpDevices.ChannelStreamTypes channelStreamType, IFrameSubscriber subscriber);
}
