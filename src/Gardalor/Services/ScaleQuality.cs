namespace Gardalor.Services
{
    /// <summary>
    /// Качество ресайза; числа совпадают с <see cref="Gardalor.IppScaleQuality"/>, в который он
    /// переводится приведением.
    /// </summary>
    public enum ScaleQuality
    {
        /// <summary>
        /// Самый быстрый.
        /// </summary>
        Low = 0,

        /// <summary>
        /// Среднее качество.
        /// </summary>
        Middle = 1,

        /// <summary>
        /// Самый медленный.
        /// </summary>
        High = 2
    }
}
