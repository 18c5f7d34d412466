namespace Gardalor.Config
{
    /// <summary>
    /// Формат видеопотока камеры. HDJPEG and HDH264 are the high-resolution formats that only some
    /// editions serve; without them XmlStreamInfo hands the client MJPEG.
    /// </summary>
    /// <remarks>
    /// The other names are the ones other versions of the code give the same formats.
    /// </remarks>
    public enum VideoStreamFormats
    {
        MJPEG = 0,
        MPEG4 = 1,
        H264 = 2,
        HDJPEG = 3,
        HDH264 = 4,
        MxPeg = 5,
        H265 = 6,

        Jpeg = MJPEG,
        Mpeg4 = MPEG4,
        AVC = H264,
        Hevc = H265,
        HVC = H265,
    }
}
