using System;
using System.Windows;
using Gardalor;
using Gardalor.Frames;
using Gardalor.Frames.Sound;
using Gardalor.Frames.Video;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Sound;

/// <summary>
/// The server's frame service: raw frames from stored bytes, decoders (FrameDecoder) and cropped,
/// resized pictures of decoded BGR frames, the resize done by FFmpegConvertor. Sound encoders,
/// frames from bare bytes, conversions and decoding distributors have no implementation here.
/// </summary>
public class FrameFactory : IFrameFactory
{
    public RawFrameWrapper CreateRawFrame(FrameTypes ft, FrameEncodingFormats ef, ReusableArray<byte> undecData)
    {
        RawFrame frame;
        switch (ef)
        {
            case FrameEncodingFormats.MJPEG: frame = new RawMJPEGFrame(); break;
            case FrameEncodingFormats.MPEG4_I: frame = new RawMPEG4IFrame(); break;
            case FrameEncodingFormats.MPEG4_P: frame = new RawMPEG4PFrame(); break;
            case FrameEncodingFormats.H264_I: frame = new RawH264IFrame(); break;
            case FrameEncodingFormats.H264_P: frame = new RawH264PFrame(); break;
            case FrameEncodingFormats.H264_B: frame = new RawH264BFrame(); break;
            case FrameEncodingFormats.HevcI: frame = new RawHevcIFrame(); break;
            case FrameEncodingFormats.HevcP: frame = new RawHevcPFrame(); break;
            case FrameEncodingFormats.HevcB: frame = new RawHevcBFrame(); break;
            case FrameEncodingFormats.MxPegP: frame = new RawMxPegPFrame(); break;
            case FrameEncodingFormats.PCM: frame = new RawPCMFrame(); break;
            default: throw new NotSupportedException("No raw frame for " + ft + " " + ef + ".");
        }
        frame.UndecodedRefData = new ReusableReferencedBytes(undecData);
        return RawFrameWrapper.CreateFromRawFrame(frame);
    }

    public IFrameDecoder CreateFrameBuffer(bool isShared = false)
    {
        return new FrameDecoder();
    }

    public IDecodedFrame2 CropFrame(IDecodedFrame2 frame, Int32Rect rect)
    {
        var pixels = new byte[rect.Width * rect.Height * 3];
        for (int y = 0; y < rect.Height; y++)
            Buffer.BlockCopy(frame.RawData, ((rect.Y + y) * ((IFrameSize)frame).Width + rect.X) * 3, pixels, y * rect.Width * 3, rect.Width * 3);
        return new DecodedFrame(pixels, rect.Width, rect.Height, frame.Id, frame.SourceId, frame.Timestamp, frame.IsKeyFrame,
            frame.EncodingFormat, frame.GetMetadata());
    }

    public unsafe IDecodedFrame2 CropFrame(IDecodedFrame2 frame, Int32Rect rect, System.Drawing.Size size)
    {
        var cropped = CropFrame(frame, rect);
        var pixels = new byte[size.Width * size.Height * 3];
        using (var convertor = new FFmpegConvertor(true))
        fixed (byte* source = cropped.RawData, target = pixels)
        {
            convertor.Convert((IntPtr)source, new Int32Size(rect.Width, rect.Height), McPixelFormats.Bgr24,
                (IntPtr)target, new Int32Size(size.Width, size.Height), McPixelFormats.Bgr24);
        }
        return new DecodedFrame(pixels, size.Width, size.Height, frame.Id, frame.SourceId, frame.Timestamp, frame.IsKeyFrame,
            frame.EncodingFormat, frame.GetMetadata());
    }

    public ISoundEncoderFabric CreateSoundEncoderFabric()
    {
        throw new NotSupportedException();
    }

    public ISoundFragmentProvider CreateEncoderFactory()
    {
        throw new NotSupportedException();
    }

    public IDecodedFrame2 CreateFrameFromBytes(byte[] data, int width, int height)
    {
        throw new NotSupportedException();
    }

    public IImageFrame ConvertFrame(IReferencedImage image, IImageFrame target, McPixelFormats pixelFormat)
    {
        throw new NotSupportedException();
    }

    public IRawFrame CreateRawFrameFromBytes(byte[] data, int width, int height)
    {
        throw new NotSupportedException();
    }

    public IDecodedFrameSource CreateCpuAsyncDistributor(IRawFramesProvider rawFramesProvider, ChannelStreamTypes channelStreamType, DecodingSubscriptionInfo subscriber)
    {
        throw new NotSupportedException();
    }

    public ISyncDecodedFrameSource CreateCpuSyncDistributor(IRawFramesProvider rawFramesProvider, ChannelStreamTypes channelStreamType, DecodingSubscriptionInfo subscriber)
    {
        throw new NotSupportedException();
    }
}
