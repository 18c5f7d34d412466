namespace Gardalor {
    using System;

    /// <summary>
    /// Качество ресайза
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public enum IppScaleQuality {
        /// <summary>
        /// LowQuality, самый быстрый
        /// </summary>
        Low,

        /// <summary>
        /// Среднее качество, быстрее HQ
        /// </summary>
        Middle,

        /// <summary>
        /// HighQuality, самый медленный
        /// </summary>
        High,
    }
}
