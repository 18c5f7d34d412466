using Gardalor.Config;

// ReSharper disable once CheckNamespace
public interface FrameProviderFactoryApi
{
	/// <summary>
	/// Single read-only member of type Config.PlatformInformation.
	/// </summary>
	PlatformInformation PlatformInformation { get; }
}
