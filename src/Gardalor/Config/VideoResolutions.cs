namespace Gardalor.Config
{
    /// <summary>
    /// The single video resolution that a channel stored before it had stream settings (schema 4
    /// and older). CommonConfig's upgrade reads and mirrors only its number (values 0..20); the
    /// names of those values are not used by any code.
    /// </summary>
    public enum VideoResolutions
    {
    }
}
