/*
 * A factory service for frames and the parts around them. It builds raw frames over reusable byte
 * arrays, sound encoders and buffers, image buffers, copies, crops and decoders. It also builds
 * synchronous or asynchronous CPU distributors bound to a raw frame provider, a stream type and a
 * subscriber.
 */
using System;
using System.Windows;
using Gardalor;
using IpDevices = Gardalor.IpDevices;
using RealTimeFrameProviding = Gardalor.RealTimeFrameProviding;
using Sound = Gardalor.Sound;

public interface IFrameFactory : IService
{
    RealTimeFrameProviding.RawFrameWrapper CreateRawFrame(FrameTypes ft, FrameEncodingFormats ef, ReusableArray<byte> undecData);

    Sound.ISoundEncoderFabric CreateSoundEncoderFabric();

    ISoundFragmentSource CreateFrameBuffer();
    IVideoFrame2 CreateImageBuffer(Byte[] imgData, Int32 imgWidth, Int32 imgHeight);
    /// <summary>
    /// bufOrNull accepts null as well as an existing frame, so use the returned frame afterwards,
    /// not the argument.
    /// </summary>
    IReferencedFrame CopyImage(IReferencedImage img, IReferencedFrame bufOrNull, McPixelFormats pxFormat);
    IDecodedFrame CreateEncodedFrame(Byte[] imgData, Int32 imgWidth, Int32 imgHeight);
    IVideoFrame2 CropImage(IVideoFrame2 decodedImage, Int32Rect sourceRect);
    /// <summary>
    /// This overload also takes a target size as a System.Drawing.Size, while the crop rectangle
    /// stays a WPF Int32Rect.
    /// </summary>
    IVideoFrame2 CropImage(IVideoFrame2 decodedImage, Int32Rect sourceRect, System.Drawing.Size destPicSize);
    /// <summary>
    /// Calling without arguments leaves preferCpuDecoder false.
    /// </summary>
    IFrameDecoder CreateFrameConsumer(bool preferCpuDecoder = false);

    ICpuAsyncDistributor CreateCpuAsyncDistributor(RealTimeFrameProviding.IRawFramesProvider rawFramesProvider, IpDevices.ChannelStreamTypes channelStreamType, IDistributorSubscriber subscriber);

    ICpuSyncDistributor CreateCpuSyncDistributor(RealTimeFrameProviding.IRawFramesProvider rawFramesProvider, IpDevices.ChannelStreamTypes channelStreamType, IDistributorSubscriber subscriber);
}
