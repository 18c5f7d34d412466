/// <summary>
/// What message handler modules learn about the host they run in.
/// </summary>
public interface EventContext
{
    /// <summary>
    /// True when the licence file is present (see <see cref="AppEnvironment.LicenceFileExists"/>).
    /// </summary>
    bool GetFlagEnabled();
}
