using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// A decoded picture: BGR, 3 bytes a pixel, rows packed without padding, with the id, time, source
/// and encoding of the frame it was decoded from. The pixels are managed, so holders share them and
/// Dispose has nothing to give back. It is also the decoded video frame that the frame lookup of
/// the actions hands out (IDecodedVideoFrame): one whole picture, at no offset, of no known rate.
/// </summary>
public class DecodedFrame : IDecodedFrame2, IDecodedVideoFrame
{
    private readonly byte[] _pixels;
    private readonly byte[] _metadata;

    public DecodedFrame(byte[] pixels, int width, int height, FrameId id, Guid sourceId, DateTime timestamp,
        bool isKeyFrame, FrameEncodingFormats encodingFormat, byte[] metadata)
    {
        _pixels = pixels;
        _metadata = metadata;
        Width = width;
        Height = height;
        Id = id;
        SourceId = sourceId;
        Timestamp = timestamp;
        IsKeyFrame = isKeyFrame;
        EncodingFormat = encodingFormat;
    }

    public int Width { get; private set; }

    public int Height { get; private set; }

    public FrameId Id { get; private set; }

    public Guid SourceId { get; private set; }

    public DateTime Timestamp { get; private set; }

    public bool IsKeyFrame { get; private set; }

    public FrameEncodingFormats EncodingFormat { get; private set; }

    public VideoRequiredTypes RequiredTypes
    {
        get { return VideoRequiredTypes.OriginalImage; }
    }

    public byte[] RawData
    {
        get { return _pixels; }
    }

    public byte[] GetPixelData()
    {
        return _pixels;
    }

    /// <summary>
    /// The data the undecoded frame carried beside its bytes; null when there was none.
    /// </summary>
    public byte[] GetMetadata()
    {
        return _metadata;
    }

    public ImageData ToImageData()
    {
        return new ImageData(Width, Height, _pixels, Timestamp, 24, Width * 3) { FrameId = Id };
    }

    public Bitmap ToBitmap()
    {
        var bitmap = new Bitmap(Width, Height, PixelFormat.Format24bppRgb);
        var data = bitmap.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
        for (int y = 0; y < Height; y++)
            Marshal.Copy(_pixels, y * Width * 3, data.Scan0 + y * data.Stride, Width * 3);
        bitmap.UnlockBits(data);
        return bitmap;
    }

    public IDecodedFrame2 Clone()
    {
        return new DecodedFrame((byte[])_pixels.Clone(), Width, Height, Id, SourceId, Timestamp, IsKeyFrame, EncodingFormat, _metadata);
    }

    public IReferencedData CreateReferencedCopy()
    {
        return new DecodedFrame(_pixels, Width, Height, Id, SourceId, Timestamp, IsKeyFrame, EncodingFormat, _metadata);
    }

    public int Stride => Width * 3;

    public int BufferSize => _pixels.Length;

    public int ChannelCount => 3;

    public McPixelFormats Format => McPixelFormats.Bgr24;

    public bool IsKeyFrame2 => IsKeyFrame;

    public Guid ChannelId => SourceId;

    public DateTime TimeStamp => Timestamp;

    public bool IsValid => true;

    public byte[] Data => _pixels;

    public int OffsetX => 0;

    public int OffsetY => 0;

    double IVideoFrame.FrameRate => throw new NotSupportedException();

    double IVideoFrame.DurationSeconds => throw new NotSupportedException();

    VideoRequiredTypes IVideoFrame.OptionalTypes => VideoRequiredTypes.None;

    byte[] IEncodedFrame.GetCompressedData() => throw new NotSupportedException();

    IVideoFrame IVideoFrame.Copy() => (DecodedFrame)Clone();

    IDecodedVideoFrame IDecodedVideoFrame.Clone() => (DecodedFrame)Clone();

    public void Dispose()
    {
    }
}
