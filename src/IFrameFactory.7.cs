/*
 * Service that builds frame-related objects. It makes raw frames from encoded bytes, decoded image
 * and pixel buffers from byte arrays, crops, and pixel-format conversions into a shared-memory
 * frame. It also makes sound encoder and fragment providers. Two CPU distributors, one async and
 * one sync, take raw frames from a provider for a stream type and serve a subscriber.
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

    ISoundFragmentProvider CreateFrameHandle();

    IDecodedVideoFrame CreateImageBuffer(byte[] data, int width, int height);

    ISharedMemoryVideoFrame ConvertImage(IReferencedImage image, ISharedMemoryVideoFrame target, McPixelFormats pixelFormat);

    IVideoFrameData CreatePixelBuffer(byte[] data, int width, int height);

    IDecodedVideoFrame CropImage(IDecodedVideoFrame image, Int32Rect rect);

    /// <summary>
    /// This overload also takes a target size for the cropped result.
    /// </summary>
    IDecodedVideoFrame CropImage(IDecodedVideoFrame image, Int32Rect rect, System.Drawing.Size size);

    IFrameDecoder CreateReusableFrameBuffer(bool reusable = false);

    IDecodedFrameSource CreateCpuAsyncDistributor(IRawFramesProvider rawFramesProvider, ChannelStreamTypes channelStreamType, IFrameSubscriber subscriber);

    ISyncDistributor CreateCpuSyncDistributor(IRawFramesProvider rawFramesProvider, ChannelStreamTypes channelStreamType, IFrameSubscriber subscriber);
}
