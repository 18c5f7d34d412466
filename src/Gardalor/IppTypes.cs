using Gardalor.RealTimeFrameProviding;

namespace Gardalor
{
    //
    // Summary:
    //     Specifies JPEG color format
    public enum Ipp_JPEG_COLOR
    {
        //
        // Summary:
        //     colorspace isn't determined
        JC_UNKNOWN = 0,
        //
        // Summary:
        //     grayscale image
        JC_GRAY = 1,
        //
        // Summary:
        //     RGB triplet (supported for decoding only, not for encoding)
        JC_RGB = 2,
        //
        // Summary:
        //     BGR triplet (the same as libjpeg color space JCS_EXT_BGR)
        JC_BGR = 3,
        //
        // Summary:
        //     YCbCr triplet (conversion internal)
        JC_YCBCR = 4,
        //
        // Summary:
        //     CMYK quadruple
        JC_CMYK = 5,
        //
        // Summary:
        //     YCCK quadruple (supported for decoding only, not for encoding)
        JC_YCCK = 6,
        //
        // Summary:
        //     BGRA quadruple (the same as libjpeg color space JCS_EXT_BGRA)
        JC_BGRA = 7,
        //
        // Summary:
        //     RGBA quadruple (the same as libjpeg color space JCS_EXT_RGBA)
        JC_RGBA = 8
    }
    //
    // Summary:
    //     Specifies JPEG coding mode
    public enum Ipp_JPEG_MODE
    {
        //
        // Summary:
        //     coding mode isn't determined
        JPEG_UNKNOWN = 0,
        //
        // Summary:
        //     Baseline sequential DCT
        JPEG_BASELINE = 1,
        //
        // Summary:
        //     Extended sequential DCT
        JPEG_EXTENDED = 2,
        //
        // Summary:
        //     Progressive DCT
        JPEG_PROGRESSIVE = 3,
        //
        // Summary:
        //     Lossless
        JPEG_LOSSLESS = 4
    }
    //
    // Summary:
    //     Specifies color downsampling type
    public enum Ipp_JPEG_SAMPLING
    {
        //
        // Summary:
        //     no color downsampling
        JS_444 = 0,
        //
        // Summary:
        //     2:1 horizontal color downsampling
        JS_422 = 1,
        //
        // Summary:
        //     2:1 vertical color downsampling
        JS_244 = 2,
        //
        // Summary:
        //     downsampling 2:1 horizontal and 2:1 vertical color
        JS_411 = 3,
        //
        // Summary:
        //     unknown or irregular color downsampling
        JS_OTHER = 4
    }

    /// <summary>
    /// Не менять значения констант на что-то другое.
    /// </summary>
    public enum McPixelFormats
    {
        /// <summary>
        /// Values 0 to 4 are contiguous; casting an int outside this range does not fail but yields
        /// an undefined member.
        /// </summary>
        Gray8 = 0,

        /// <summary>
        /// These numbers do not line up with Ipp_JPEG_COLOR: Bgr24 is 1 here, while JC_BGR is 3
        /// there.
        /// </summary>
        Bgr24 = 1,

        Bgr32 = 2,

        Yuv12 = 3,

        /// <summary>
        /// Yuv24 is 4, the same number as JC_YCBCR, so never convert between the two enums by
        /// casting.
        /// </summary>
        Yuv24 = 4
    }
}
