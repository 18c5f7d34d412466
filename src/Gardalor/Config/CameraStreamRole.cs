namespace Gardalor.Config
{
    /// <summary>
    /// What a camera stream is used for; a stream may have several roles.
    /// </summary>
    public enum CameraStreamRole
    {
        /// <summary>
        /// The stream the web client shows live.
        /// </summary>
        WebClientRealtime,
    }
}
