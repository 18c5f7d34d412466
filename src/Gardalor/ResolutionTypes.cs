namespace Gardalor {
    /// <summary>
    /// Типы разрешений
    /// </summary>
    public enum ResolutionTypes {
        /// <summary>
        /// Low is 0 and the default; Original is last at 3.
        /// </summary>
        Low,
        Middle,
        High,
        Original
    }
}
