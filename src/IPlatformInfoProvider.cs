/*
 * Gives read-only access to the platform information from the config namespace.
 */
using Gardalor.Config;

public interface IPlatformInfoProvider
{
    /// <summary>
    /// PlatformInformation
    /// </summary>
    PlatformInformation PlatformInformation { get; }
}
