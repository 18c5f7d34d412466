namespace GisLogging
{
    /// <summary>
    /// The stored settings of one camera channel.
    /// </summary>
    public interface CameraSettingsRecord
    {
        /// <summary>
        /// Settings of the analysts built into the camera, as JSON; empty when there are none.
        /// </summary>
        string CameraBuiltInAnalystSettingsJson { get; }
    }
}
