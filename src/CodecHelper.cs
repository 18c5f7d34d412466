using System;
using Gardalor;

public static class CodecHelper
{
    /// <summary>
    /// MJPEG is left out, so an MJPEG frame is not counted as compressed video here.
    /// </summary>
    public static bool IsCompressedVideo(this FrameEncodingFormats format)
    {
        return format.IsAvcCodec() || format.IsMpeg4Codec() || format.IsHevc() || format.IsMxPeg();
    }

    public static bool IsPredictedFrame(this FrameEncodingFormats format)
    {
        // A B value exists only for H.264 and HEVC, so MPEG-4 and MxPEG frames are predicted only
        // when they are P frames.
        return format.IsPFrame() || format.IsBFrame();
    }

    public static bool IsIntraFrame(this FrameEncodingFormats format)
    {
        return format == FrameEncodingFormats.H264_I 
                || format == FrameEncodingFormats.HevcI
                || format == FrameEncodingFormats.MPEG4_I
                || format == FrameEncodingFormats.MxPegI;
    }

    public static bool IsPFrame(this FrameEncodingFormats format)
    {
        return format == FrameEncodingFormats.H264_P 
                || format == FrameEncodingFormats.HevcP
                || format == FrameEncodingFormats.MPEG4_P
                || format == FrameEncodingFormats.MxPegP;
    }

    public static bool IsBFrame(this FrameEncodingFormats format)
    {
        // MPEG4 and MxPeg have no B value here, so this is true only for H.264 and HEVC.
        return format == FrameEncodingFormats.H264_B || format == FrameEncodingFormats.HevcB;
    }

    public static bool IsAvcCodec(this FrameEncodingFormats format)
    {
        return format == FrameEncodingFormats.H264_I || format == FrameEncodingFormats.H264_P || format == FrameEncodingFormats.H264_B;
    }

    public static bool IsHevc(this FrameEncodingFormats format)
    {
        return format == FrameEncodingFormats.HevcI || format == FrameEncodingFormats.HevcP || format == FrameEncodingFormats.HevcB;
    }

    public static bool IsMpeg4Codec(this FrameEncodingFormats format)
    {
        return format == FrameEncodingFormats.MPEG4_I || format == FrameEncodingFormats.MPEG4_P;
    }

    public static bool IsMjpeg(this FrameEncodingFormats format)
    {
        return format == FrameEncodingFormats.MJPEG;
    }

    public static bool IsMxPeg(this FrameEncodingFormats format)
    {
        return format == FrameEncodingFormats.MxPegI || format == FrameEncodingFormats.MxPegP;
    }

    public static string GetFormatName(this FrameEncodingFormats format)
    {
        if (format.IsMjpeg())
        {
            return "MJPEG";
        }

        if (format.IsMpeg4Codec())
        {
            return "MPEG4";
        }

        if (format.IsAvcCodec())
        {
            return "H.264";
        }

        if (format.IsHevc())
        {
            return "H.265/HEVC";
        }

        if (format.IsMxPeg())
        {
            return "MxPEG";
        }

        // Any value outside the five families checked above gets an empty name, not an exception.
        return String.Empty;
    }
}
