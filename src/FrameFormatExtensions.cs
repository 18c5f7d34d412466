using Gardalor;

public static class FrameFormatExtensions
{
    public static bool IsCompressedFormat(this FrameEncodingFormats encodingFormats)
    {
        // MJPEG is not in this list, so it, like any value outside the four paired families,
        // counts as not compressed.
        return encodingFormats.IsH264() || IsMpeg4(encodingFormats) || encodingFormats.IsHevc() ||
               encodingFormats.IsMxPeg();
    }

    public static bool IsKeyFrame(this FrameEncodingFormats encodingFormats)
    {
        switch (encodingFormats)
        {
            case FrameEncodingFormats.H264_I:
            case FrameEncodingFormats.HevcI:
            case FrameEncodingFormats.MPEG4_I:
            case FrameEncodingFormats.MxPegI:
                {
                    return true;
                }

            default:
                {
                    return false;
                }
        }
    }

    public static bool IsPFrame(this FrameEncodingFormats encodingFormats)
    {
        switch (encodingFormats)
        {
            // Only the P member of each paired family counts here, so MJPEG returns false from
            // both this method and IsKeyFrame.
            case FrameEncodingFormats.H264_P:
            case FrameEncodingFormats.HevcP:
            case FrameEncodingFormats.MPEG4_P:
            case FrameEncodingFormats.MxPegP:
                {
                    return true;
                }

            default:
                {
                    return false;
                }
        }
    }

    public static bool IsH264(this FrameEncodingFormats encodingFormats)
    {
        return (encodingFormats == FrameEncodingFormats.H264_I)
            || (encodingFormats == FrameEncodingFormats.H264_P);
    }

    public static bool IsHevc(this FrameEncodingFormats encodingFormats)
    {
        return (encodingFormats == FrameEncodingFormats.HevcI)
            || (encodingFormats == FrameEncodingFormats.HevcP);
    }

    public static bool IsMpeg4(this FrameEncodingFormats encodingFormats)
    {
        return (encodingFormats == FrameEncodingFormats.MPEG4_I)
            || (encodingFormats == FrameEncodingFormats.MPEG4_P);
    }

    public static bool IsMjpeg(this FrameEncodingFormats encodingFormats)
    {
        return (encodingFormats == FrameEncodingFormats.MJPEG);
    }

    public static bool IsMxPeg(this FrameEncodingFormats encodingFormats)
    {
        return (encodingFormats == FrameEncodingFormats.MxPegI)
            || (encodingFormats == FrameEncodingFormats.MxPegP);
    }

    public static string GetFormatName(this FrameEncodingFormats encodingFormats)
    {
        // Each value belongs to at most one family, so the order of these checks does not change
        // the result. Values outside the five families fall through to string.Empty.
        if (encodingFormats.IsMjpeg())
        {
            return "MJPEG";
        }

        if (IsMpeg4(encodingFormats))
        {
            return "MPEG4";
        }

        if (encodingFormats.IsH264())
        {
            return "H.264";
        }

        if (encodingFormats.IsHevc())
        {
            return "H.265/HEVC";
        }

        if (encodingFormats.IsMxPeg())
        {
            return "MxPEG";
        }

        return string.Empty;
    }
}
