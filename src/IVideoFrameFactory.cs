/*
 * Declares a service that builds frame and codec objects. These include raw frames from a frame
 * type, an encoding format and reusable data, frames from byte arrays with a width and height,
 * cropped frames, referenced frames with a pixel format, sound-related objects, a decoder, and CPU
 * async and sync distributors bound to a raw frame provider, a stream type and a subscriber.
 */
using System.Windows;

using Gardalor;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Sound;

public interface IVideoFrameFactory : IService
{
    RawFrameWrapper CreateRawFrame(FrameTypes ft, FrameEncodingFormats ef, ReusableArray<byte> undecData);

    ISoundEncoderFabric CreateSoundEncoderFabric();

    ISoundService CreateFrameBuffer();

    IDecodedVideoFrame CreateReusableArray(byte[] data, int width, int height);

    IReferencedFrame CreateReferencedFrame(IReferencedImage image, IReferencedFrame frame, McPixelFormats pixelFormat);

    IVideoFrame CreateBytesBuffer(byte[] data, int width, int height);

    IDecodedVideoFrame CropFrame(IDecodedVideoFrame frame, Int32Rect rect);

    /// <summary>
    /// This overload also takes a System.Drawing.Size in addition to the crop rectangle.
    /// </summary>
    IDecodedVideoFrame CropFrame(IDecodedVideoFrame frame, Int32Rect rect, System.Drawing.Size size);

    /// <summary>
    /// useGpu is optional, so callers that omit it pass false.
    /// </summary>
    IFrameDecoder CreateTextureBuffer(bool useGpu = false);

    IDecodedFrameNotifier CreateCpuAsyncDistributor(IRawFramesProvider rawFramesProvider, ChannelStreamTypes channelStreamType, IFrameSubscriber subscriber);

    IViewFactory CreateCpuSyncDistributor(IRawFramesProvider rawFramesProvider, ChannelStreamTypes channelStreamType, IFrameSubscriber subscriber);
}
