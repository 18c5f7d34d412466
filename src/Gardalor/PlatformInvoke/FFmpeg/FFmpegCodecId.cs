namespace Gardalor.PlatformInvoke.FFmpeg
{
    /// <summary>
    /// Enum списка идентификаторов медиа кодеков из состава FFmpegDll
    /// </summary>
    public enum FFmpegCodecId
    {
        /// <summary>
        /// Hevc is a large value unlike the other small ids, so the list is not one contiguous
        /// range.
        /// </summary>
        Hevc  = 0x48323635, //H265
        Mpeg4 = 0x0000000D,
        H264  = 0x0000001C,
        Mjpeg = 0x00000008,
        MxPeg = 0x00000093,
    }
}
