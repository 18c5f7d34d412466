/*
 * Service contract exposing four read-only flags: audio, archive, videowall and mobile push.
 */
using Gardalor;

public interface IFeatureFlags : IService
{
	bool IsAudioEnabled { get; }
	bool IsArchiveEnabled { get; }
	bool IsVideowallEnabled { get; }
	bool IsMobilePushEnabled { get; }
}
