/*
 * Service producing frame objects: raw frame wrappers, image buffers, decoded data, crops and
 * pixel-format conversions, along with CPU distributors that feed a subscriber from a raw frames
 * provider. Crop sizes use System.Drawing.Size through an alias, not the WPF Size.
 */
using System.Windows;
using Gardalor;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Sound;
using Size = System.Drawing.Size;

public interface IFrameFactory : IService
{
    RawFrameWrapper CreateRawFrame(FrameTypes ft, FrameEncodingFormats ef, ReusableArray<byte>? undecData);

    ISoundEncoderFabric CreateSoundEncoderFabric();

    ISoundFragmentReader GetFrameCapabilities();

    /// <summary>
    /// Byte-range methods take data, offset and length, so a caller can pass part of a larger
    /// array.
    /// </summary>
    IImageFrame CreateFrameBuffer(byte[] data, int offset, int length);

    IVideoFrame ConvertImage(IReferencedImage image, IVideoFrame target, McPixelFormats pixelFormat);

    IFrameData DecodeFrame(byte[] data, int offset, int length);

    IImageFrame CropFrame(IImageFrame frame, Int32Rect rect);

    IImageFrame CropFrame(IImageFrame frame, Int32Rect rect, Size size);

    IFrameDecoder2 GetFrameEncoder(bool useHardware = false);

    IFrameDecoder CreateCpuAsyncDistributor(IRawFramesProvider rawFramesProvider, ChannelStreamTypes channelStreamType, IFrameSubscriber subscriber);

    ISyncDistributor CreateCpuSyncDistributor(IRawFramesProvider rawFramesProvider, ChannelStreamTypes channelStreamType, IFrameSubscriber subscriber);
}
