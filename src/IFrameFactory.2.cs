/*
 * Factory for frame objects. It wraps undecoded data as raw frames, builds images from raw bytes,
 * and converts and crops images. It also creates decoders, sound encoder fabrics, frame buffers,
 * and CPU distributors that connect a raw frames provider to a frame subscriber.
 */
using Gardalor;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Sound;
using System.Drawing;
using System.Windows;

public interface IFrameFactory : IService
{
	RawFrameWrapper CreateRawFrame(FrameTypes ft, FrameEncodingFormats ef, Gardalor.ReusableArray<byte> undecData);
	ISoundEncoderFabric CreateSoundEncoderFabric();
	ISoundFragmentProvider CreateFrameBuffer();
	IDecodedFrame CreateImageFromBytes(byte[] rawBytes, int width, int height);

	ISharedMemoryFrame ConvertImage(IReferencedImage image, ISharedMemoryFrame target, McPixelFormats pixelFormat);
	IVideoFrame CreateTrackedBytes(byte[] rawBytes, int width, int height);
	IDecodedFrame CropImage(IDecodedFrame bmp, Int32Rect rect);
	IDecodedFrame CropImage(IDecodedFrame bmp, Int32Rect rect, System.Drawing.Size maxResultSize);
	/// <summary>
	/// Because useHardware defaults to false, callers that leave it out do not request hardware
	/// decoding.
	/// </summary>
	IFrameDecoder CreateDecoder(bool useHardware = false);
	IFrameDecoderNotifier CreateCpuAsyncDistributor(IRawFramesProvider rawFramesProvider, ChannelStreamTypes channelStreamType, FrameSubscriber subscriber);
	/// <summary>
	/// Unlike the async variant, which returns the IFrameDecoderNotifier interface, this one
	/// returns the concrete CpuSyncDistributor type.
	/// </summary>
	CpuSyncDistributor CreateCpuSyncDistributor(IRawFramesProvider rawFramesProvider, ChannelStreamTypes channelStreamType, FrameSubscriber subscriber);

}
