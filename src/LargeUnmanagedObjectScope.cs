/*
 * Converts raw video frames between sizes and pixel formats through FFmpeg. It also maps the
 * application's stream-format, pixel-format and scale-quality enums onto FFmpeg values.
 * VideoFrameConverter keeps one FFmpegConversion and reuses it while calls fit it, and rebuilds it
 * otherwise. Each mapping is a switch that throws ArgumentOutOfRangeException for any value it
 * does not list.
 */
using System;
using Gardalor;
using Gardalor.Config;
using Gardalor.PlatformInvoke.FFmpeg;

#region Public Classes
public class VideoFrameConverter : IDisposable
{
    #region Constructors
    /// <summary>
    /// calculationMode is stored once and passed unchanged to every FFmpegConversion this instance
    /// creates.
    /// </summary>
    public VideoFrameConverter(bool calculationMode = false)
    {
        _calculationMode = calculationMode;
    }
    #endregion

    #region Instance Fields
    readonly bool _calculationMode;
    /// <summary>
    /// Null until the first Convert and after a mismatch; this instance disposes it when replacing
    /// it and in Dispose.
    /// </summary>
    FFmpegConversion _converter;
    bool _disposed;
    #endregion

    #region Public Methods
    public void Convert(IntPtr sourceAddress, Int32Size sourceSize, McPixelFormats sourcePixelFormat,
        IntPtr targetAddress, Int32Size targetSize, McPixelFormats targetPixelFormat)
    {
        if (_disposed) throw new ObjectDisposedException("FFmpegConvertor->Convert");
        // If the cached conversion reports that it does not fit the requested sizes and formats,
        // it is disposed and cleared so the block below builds a new one. Repeated calls with
        // identical arguments keep one conversion object.
        if ((null != _converter) && !_converter.IsAppropriate(sourceSize, sourcePixelFormat, targetSize, targetPixelFormat))
        {
            _converter.Dispose();
            _converter = null;
        }

        if (null == _converter)
            _converter = new FFmpegConversion(sourceSize, sourcePixelFormat, targetSize,
                targetPixelFormat, _calculationMode);

        // Both buffers are raw addresses, so they must stay valid and sized for their formats for
        // the length of this call.
        _converter.Execute(sourceAddress, targetAddress);
    }

    public void Dispose()
    {
        // Setting the flag makes any later Convert throw ObjectDisposedException.
        _disposed = true;
        _converter?.Dispose();
    }
    #endregion
}

#endregion

#region Public Extensions
public static class VideoStreamFormatExtensions
{
    #region Public Methods

    public static FFmpegCodecId ToAvCodecId(this VideoStreamFormats videoStreamFormats)
    {
        switch (videoStreamFormats)
        {
            case VideoStreamFormats.H264:
                return FFmpegCodecId.H264;
            case VideoStreamFormats.H265:
                return FFmpegCodecId.Hvec;
            case VideoStreamFormats.MPEG4:
                return FFmpegCodecId.Mpeg4;
        }
        throw new ArgumentOutOfRangeException(nameof(videoStreamFormats), videoStreamFormats, null);
    }

    #endregion
}

public static class McPixelFormatExtensions
{
    #region Public Methods
    public static FFmpegPixelFormat ToFFmpegPixelFormat(this McPixelFormats mcPixelFormats)
    {
        switch (mcPixelFormats)
        {
            // Yuv12 maps to planar YUV 4:2:0. ToMcPixelFormatsPixelFormat below inverts each of
            // these three pairs, so a round trip returns the starting value.
            case McPixelFormats.Yuv12:
                return FFmpegPixelFormat.AvPixFmtYuv420P;
            case McPixelFormats.Bgr24:
                return FFmpegPixelFormat.AvPixFmtBgr24;
            case McPixelFormats.Bgr32:
                return FFmpegPixelFormat.AvPixFmtBgra;
        }
        throw new ArgumentOutOfRangeException(nameof(mcPixelFormats), mcPixelFormats, null);
    }

    public static McPixelFormats ToMcPixelFormatsPixelFormat(this FFmpegPixelFormat pixelFormat)
    {
        switch (pixelFormat)
        {
            case FFmpegPixelFormat.AvPixFmtYuv420P:
                return McPixelFormats.Yuv12;
            case FFmpegPixelFormat.AvPixFmtBgr24:
                return McPixelFormats.Bgr24;
            case FFmpegPixelFormat.AvPixFmtBgra:
                return McPixelFormats.Bgr32;
        }
        throw new ArgumentOutOfRangeException(nameof(pixelFormat), pixelFormat, null);
    }
    #endregion
}

#endregion

public static class IppScaleQualityExtensions
{
    #region Public Methods
    /// <summary>
    /// Quality goes from bicubic at High to fast bilinear at Low; any other value throws.
    /// </summary>
    public static SwsFlags ToSwsFlags(this IppScaleQuality ippScaleQuality)
    {
        switch (ippScaleQuality)
        {
            case IppScaleQuality.High:
                return SwsFlags.Bicubic;
            case IppScaleQuality.Middle:
                return SwsFlags.Bilinear;
            case IppScaleQuality.Low:
                return SwsFlags.FastBilinear;
        }
        throw new ArgumentOutOfRangeException(nameof(ippScaleQuality), ippScaleQuality, null);
    }
    #endregion
}
