/// <summary>
/// Central factory for frame objects. It wraps undecoded bytes in a RawFrameWrapper, builds decoded
/// images or frames from bytes plus a width and height, converts and crops images (one crop
/// overload also takes a target Size), and creates sound encoder fabrics and decoders, with
/// useHardware defaulting to false. Both distributor methods take a raw frames provider, a stream
/// type and a subscriber; the async one returns an event-raising IFrameDecodeNotifier, and the sync
/// one returns an IFrameReader.
/// </summary>
public interface IFrameFactory : Gardalor.IService
{
    Gardalor.RealTimeFrameProviding.RawFrameWrapper CreateRawFrame(Gardalor.FrameTypes ft, Gardalor.FrameEncodingFormats ef, Gardalor.ReusableArray<byte> undecData);
    Gardalor.Sound.ISoundEncoderFabric CreateSoundEncoderFabric();
    ISoundFrameReader GetHardwareInfo();
    IDecodedVideoFrame CreateDecodedImage(byte[] data, int width, int height);
    ISharedMemoryVideoFrame ConvertImage(Gardalor.IReferencedImage source, ISharedMemoryVideoFrame target, Gardalor.McPixelFormats pixelFormat);
    IDecodedFrame CreateDecodedFrame(byte[] data, int width, int height);
    IDecodedVideoFrame CropImage(IDecodedVideoFrame image, System.Windows.Int32Rect rect);
    IDecodedVideoFrame CropImage(IDecodedVideoFrame image, System.Windows.Int32Rect rect, System.Drawing.Size size);
    IFrameDecoder CreateDecoder(bool useHardware = false);
    IFrameDecodeNotifier CreateCpuAsyncDistributor(Gardalor.RealTimeFrameProviding.IRawFramesProvider rawFramesProvider, Gardalor.IpDevices.ChannelStreamTypes channelStreamType, IFrameSubscriber subscriber);
    IFrameReader CreateCpuSyncDistributor(Gardalor.RealTimeFrameProviding.IRawFramesProvider rawFramesProvider, Gardalor.IpDevices.ChannelStreamTypes channelStreamType, IFrameSubscriber subscriber);
}
