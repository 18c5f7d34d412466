namespace Gardalor {
    /// <summary>
    /// OS Type
    /// </summary>
    public enum OSType {
        /// <summary>
        /// Unknown is 0, so an unset OSType reads as Unknown.
        /// </summary>
        Unknown,

        Windows,

        /// <summary>
        /// Linux
        /// </summary>
        Linux
    }
}
