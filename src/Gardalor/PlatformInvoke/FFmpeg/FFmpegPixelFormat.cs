namespace Gardalor.PlatformInvoke.FFmpeg
{
    /// <summary>
    ///  Перечисление доступных форматов пикселей. Содержит типы коллекции форматов пикселей
    /// определенные системой FFmpeg.
    /// </summary>
    public enum FFmpegPixelFormat
    {
        /// <summary>
        /// The values skip 1, 6 and 9 to 26, so they must line up with the library's own pixel
        /// format numbers rather than be renumbered.
        /// </summary>
        AvPixFmtNone = -1, ///< Неизвестный тип пиксела
        AvPixFmtYuv420P = 0, ///< Формат YPU 420: Планарный; Y-plane u,v -subsampled 
        AvPixFmtRgb24 = 2,
        AvPixFmtBgr24 = 3,
        AvPixFmtYuv422P = 4,
        AvPixFmtYuv444P = 5,
        AvPixFmtYuv411P = 7,
        AvPixFmtGray8 = 8,
        AvPixFmtArgb = 27,
        AvPixFmtRgba = 28,
        AvPixFmtAbgr = 29,
        AvPixFmtBgra = 30
    }
}
