/*
 * Exposes the platform information as a read-only property.
 */
using System.ServiceModel;

public interface IPlatformInfoProvider
{
    Gardalor.Config.PlatformInformation PlatformInformation { get; }
}
