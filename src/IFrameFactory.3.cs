#region

using System.Drawing;
using System.Windows;
using Gardalor;
using Gardalor.DirectView.Base;
using Gardalor.IpDevices;
using Gardalor.McModels.CpuPipeline;
using Gardalor.PlatformInvoke;
using Gardalor.PlatformInvoke.FFmpeg;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Sound;

#endregion

public interface IFrameFactory : IService
{
    RawFrameWrapper CreateRawFrame(FrameTypes ft, FrameEncodingFormats ef, ReusableArray<byte> undecData);
    ISoundEncoderFabric CreateSoundEncoderFabric();

    ISoundFragmentProvider CreateEncoderSettings();

    /// <param name="useFFmpegForYuv420p">
    /// False - обработка через GpuFrameDecoder - более оптимальная по skb
    /// True - обработка через FFMpegDecoder - на front-е нужно outVideosForChannel в качестве режима О и 4
    /// </param>
    IFrameDecoder CreateDecoder(bool useFFmpegForYuv420p=false);

    #region Выбор дистрибьютора

    /// <summary>
    /// Async CPU path reports decoded frames through a notifier; the sync variant returns a reader
    /// provider.
    /// </summary>
    IDecodedFrameNotifier CreateCpuAsyncDistributor(IRawFramesProvider rawFramesProvider, ChannelStreamTypes channelStreamType, IFrameSubscriber subscriber);

    IReaderProvider CreateCpuSyncDistributor(IRawFramesProvider rawFramesProvider, ChannelStreamTypes channelStreamType, IFrameSubscriber subscriber);

    #endregion

    /// <summary>
    /// Raw bytes plus dimensions give a decoded image frame.
    /// </summary>
    IImageFrame DecodeFrameBytes(byte[] data, int width, int height);

    ///<summary>/Создает буфер под рисунок для исп-ия уровня DirectView/<br/> +
    /// </summary>
    ISharedMemoryFrame ConvertPixelFormat(
      IReferencedImage source,
      ISharedMemoryFrame target,
      McPixelFormats pixelFormat);

    /// <summary>
    /// Same inputs as DecodeFrameBytes, but returns an IVideoFrame2.
    /// </summary>
    IVideoFrame2 ReadImageBytes(
        byte[] data,
        int width,
        int height
    );

    IImageFrame CropFrame(
        IImageFrame frame,
        Int32Rect region);
    /// <summary>
    /// Crops to region and also takes a target size.
    /// </summary>
    IImageFrame CropFrame(IImageFrame frame, Int32Rect region, System.Drawing.Size size);
}
