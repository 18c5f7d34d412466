namespace Gardalor {
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Не менять значения констант на что-то другое
    /// </summary>
    [SuppressMessage("ReSharper", "CommentTypo")]
    public enum FrameEncodingFormats {
        /// <summary>
        /// Неизвестный формат
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Закодированный jpeg черновой формат
        /// </summary>
        MJPEG = 1,

        // Так исторически сложилось:

        /// <summary>
        /// видеокадр I-типа в формате mpeg4
        /// </summary>
        MPEG4_I = 2,

        /// <summary>
        /// видеокадр P-типа в формате mpeg4
        /// </summary>
        MPEG4_P = 3,

        /// <summary>
        /// закодированный  звуковой формат AAC
        /// </summary>
        AAC = 4,

        /// <summary>
        /// raw Bitmap frame
        /// </summary>
        BMP = 5,

        /// <summary>
        /// h264 I-frame
        /// </summary>
        H264_I = 6,

        /// <summary>
        /// h264 P-frame
        /// </summary>
        H264_P = 7,

        /// <summary>
        /// The audio formats take the consecutive values 8 to 18 (PCM = 8, MPEGAudio = 18). H264_B
        /// continues at 19, 20-25 and 29-35 are unassigned, and MxPegP ends at 37, so a numeric
        /// range check cannot be used to validate a value.
        /// </summary>
        PCM = 8, G711A = 9, G711U = 10, G7221 = 11, G726 = 12, G729A = 13, GSMAMR = 14, IMA = 15, MSADPCM = 16, RTPAAC = 17, MPEGAudio = 18,

        /// <summary>
        /// h264 B-frame
        /// </summary>
        H264_B = 19,

        /// <summary>
        /// hevc (h265) I-frame
        /// </summary>
        HevcI = 26,

        /// <summary>
        /// hevc (h265) P-frame
        /// </summary>
        HevcP = 27,

        /// <summary>
        /// hevc (h265) B-frame
        /// </summary>
        HevcB = 28,

        // MxPeg
        MxPegI = 36,MxPegP = 37
    }
}
