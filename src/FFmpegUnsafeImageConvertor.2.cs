/*
 * Converts and resizes raw images through a native FFmpeg scaling context. FFmpegConvertor is the
 * public entry point: it keeps one FFmpegUnsafeImageConvertor and reuses it while the sizes and
 * pixel formats stay the same. When they change, it disposes that convertor and builds a new one.
 * The inner convertor sets up the native context in its constructor, scales with it on each Scale
 * call, and frees it on Dispose or in its finalizer. The extension classes map the application's
 * format, codec and quality enums to their FFmpeg counterparts, and throw for any value they don't
 * list.
 */
using System;
using Gardalor;
using Gardalor.PlatformInvoke.FFmpeg;
using Gardalor.Util;

// ReSharper disable once CheckNamespace
class FFmpegUnsafeImageConvertor : IDisposable
{
    /// <summary>
    /// Set before the native context is freed, so a second Dispose or a finalizer run after Dispose
    /// returns without freeing it again.
    /// </summary>
    private bool _disposed;

    private readonly FrameSize _srcSize;
    private readonly FrameSize _resizeSize;

    private readonly McPixelFormats _srcPixFmt;
    private readonly McPixelFormats _dstPixFmt;

    ~FFmpegUnsafeImageConvertor()
    {
        try
        {
            Dispose(false);
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "~FFmpegUnsafeImageConvertor");
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Starts as IntPtr.Zero and is passed by ref, so the native side creates the context on the
    /// first SwsSetParam call; it is reset to zero after being freed.
    /// </summary>
    private IntPtr _swsContext = IntPtr.Zero;

    public FFmpegUnsafeImageConvertor(FrameSize srcSize, McPixelFormats srcPixFmt, FrameSize resizeSize, McPixelFormats dstPixFmt, bool accurateSrcRectPosition)
    {
        _dstPixFmt = dstPixFmt;
        _srcPixFmt = srcPixFmt;
        _resizeSize = resizeSize;
        _srcSize = srcSize;

        // Must run after the four fields above are assigned, because GetSwsFlags compares the
        // source and target sizes and formats.
        var swsFlags = GetSwsFlags(accurateSrcRectPosition);

        ColorConvertorNative.SwsSetParam(
            ref _swsContext,
            _srcPixFmt.ToFFmpegPixelFormat(),
            _srcSize.Width,
            _srcSize.Height,
            _dstPixFmt.ToFFmpegPixelFormat(),
            _resizeSize.Width,
            _resizeSize.Height,
            swsFlags);
    }

    /// <summary>
    /// The parameters were fixed at construction, so the cached convertor can only be reused when
    /// all four values match exactly.
    /// </summary>
    public bool IsCompatible(FrameSize srcSize, McPixelFormats srcPixFmt, FrameSize resizeSize, McPixelFormats dstPixFmt)
    {
        CheckDisposed();

        return _srcSize.Equals(srcSize)
               && _resizeSize.Equals(resizeSize)
               && _srcPixFmt.Equals(srcPixFmt)
               && _dstPixFmt.Equals(dstPixFmt);
    }

    public void Scale(IntPtr src, uint srcStep, IntPtr dst, uint dstStep)
    {
        CheckDisposed();

        ColorConvertorNative.Convert(ref _swsContext, src, srcStep, dst, dstStep);
    }

    /// <summary>
    /// Bilinear is the more exact option and FastBilinear the cheaper one. Rounding is only tuned
    /// for a pure pixel-format change at an unchanged size.
    /// </summary>
    private SwsFlags GetSwsFlags(bool accurateSrcRectPosition)
    {
        var res = accurateSrcRectPosition ? SwsFlags.Bilinear : SwsFlags.FastBilinear;
        // Any resize, or a same-size copy in the same format, keeps just the interpolation flag.
        if (!(FrameSize.AreEqual(_srcSize, _resizeSize) && _srcPixFmt != _dstPixFmt))
            return res;

        // For example, a 640x362 YUV-to-BGR conversion gets AccurateRnd because 362 % 8 = 2, while
        // 1920x1080 has both sides divisible by 8 and does not.
        if (_resizeSize.Width % 8 != 0 || _resizeSize.Height % 8 != 0)
            res |= SwsFlags.AccurateRnd;

        return res;
    }

    private void CheckDisposed()
    {
        if (_disposed)
            throw new ObjectDisposedException(nameof(FFmpegUnsafeImageConvertor));
    }

    /// <summary>
    /// The disposing flag is not used: the native context is unmanaged, so it is freed the same way
    /// from Dispose and from the finalizer.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (_disposed)
            return;

        _disposed = true;

        DisposeUnmanaged();
    }

    private void DisposeUnmanaged()
    {
        ColorConvertorNative.FreeColorConvertor(ref _swsContext);
        _swsContext = IntPtr.Zero;
    }
}

public class FFmpegConvertor : IDisposable
{
    private readonly bool _accurateSrcRectPosition;

    /// <summary>
    /// Created lazily on the first Convert call and replaced whenever the size or format arguments
    /// differ from the ones it was built with.
    /// </summary>
    private FFmpegUnsafeImageConvertor _ffmpegUnsafeImageConvertor;

    private bool _disposed;

    public FFmpegConvertor(bool accurateSrcRectPosition = false)
    {
        _accurateSrcRectPosition = accurateSrcRectPosition;
    }

    public void Convert(IntPtr src, FrameSize srcSize, McPixelFormats srcPixFmt, IntPtr dst, FrameSize resizeSize, McPixelFormats dstPixFmt)
    {
        if (_disposed)
            throw new ObjectDisposedException("FFmpegConvertor->Convert");

        // Disposed before the replacement is built, so at most one native context per
        // FFmpegConvertor exists at a time.
        if (_ffmpegUnsafeImageConvertor != null && !_ffmpegUnsafeImageConvertor.IsCompatible(srcSize, srcPixFmt, resizeSize, dstPixFmt))
        {
            _ffmpegUnsafeImageConvertor.Dispose();
            _ffmpegUnsafeImageConvertor = null;
        }

        if (_ffmpegUnsafeImageConvertor == null)
        {
            _ffmpegUnsafeImageConvertor = new FFmpegUnsafeImageConvertor(
                srcSize, srcPixFmt,
                resizeSize, dstPixFmt,
                _accurateSrcRectPosition);
        }

        // The step passed to the native call is the frame height times BitPerPixel.GetBits of the
        // width and the format's bits per pixel, computed separately for the source and the
        // target.
        var srcStep = (uint) (srcSize.Height * BitPerPixel.GetBits(srcSize.Width, PixelFormatInfo.BitsPerPixel(srcPixFmt)));
        var dstStep = (uint) (resizeSize.Height * BitPerPixel.GetBits(resizeSize.Width, PixelFormatInfo.BitsPerPixel(dstPixFmt)));

        _ffmpegUnsafeImageConvertor.Scale(src, srcStep, dst, dstStep);
    }

    /// <summary>
    /// Repeated calls are harmless, because the inner convertor ignores a second Dispose; any
    /// Convert call after this throws.
    /// </summary>
    public void Dispose()
    {
        _disposed = true;
        _ffmpegUnsafeImageConvertor?.Dispose();
    }
}

public static class VideoStreamFormatExtensions
{
    public static FFmpegCodecId ToAvCodecId(this Gardalor.Config.VideoStreamFormats videoStreamFormats)
    {
        switch (videoStreamFormats)
        {
            case Gardalor.Config.VideoStreamFormats.AVC:
                return FFmpegCodecId.H264;
            case Gardalor.Config.VideoStreamFormats.HVC:
                return FFmpegCodecId.Hvec;
            case Gardalor.Config.VideoStreamFormats.MPEG4:
                return FFmpegCodecId.Mpeg4;

            default:
                throw new ArgumentOutOfRangeException(nameof(videoStreamFormats), videoStreamFormats, null);
        }
    }
}

public static class McPixelFormatExtensions
{
    public static FFmpegPixelFormat ToFFmpegPixelFormat(this McPixelFormats mcPixelFormats)
    {
        switch (mcPixelFormats)
        {
            case McPixelFormats.Yuv12:
                return FFmpegPixelFormat.AvPixFmtYuv420P;
            case McPixelFormats.Bgr24:
                return FFmpegPixelFormat.AvPixFmtBgr24;
            case McPixelFormats.Bgr32:
                return FFmpegPixelFormat.AvPixFmtBgra;
            default:
                throw new ArgumentOutOfRangeException(nameof(mcPixelFormats), mcPixelFormats, null);
        }
    }

    /// <summary>
    /// Inverse of ToFFmpegPixelFormat for the three formats both enums share.
    /// </summary>
    public static McPixelFormats ToMcPixelFormat(this FFmpegPixelFormat pixelFormat)
    {
        switch (pixelFormat)
        {
            case FFmpegPixelFormat.AvPixFmtYuv420P:
                return McPixelFormats.Yuv12;
            case FFmpegPixelFormat.AvPixFmtBgr24:
                return McPixelFormats.Bgr24;
            case FFmpegPixelFormat.AvPixFmtBgra:
                return McPixelFormats.Bgr32;
            default:
                throw new ArgumentOutOfRangeException(nameof(pixelFormat), pixelFormat, null);
        }
    }
}

public static class IppScaleQualityExtensions
{
    /// <summary>
    /// Maps High, Middle and Low to bicubic, bilinear and fast bilinear scaling.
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
            default:
                throw new ArgumentOutOfRangeException(nameof(ippScaleQuality), ippScaleQuality, null);
        }
    }
}
