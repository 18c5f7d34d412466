/*
 * Exposes caption parameters that callers can read and replace, as a service.
 */
using Gardalor;
using Gardalor.Config;

public interface ICaptionSettingsProvider : IService
{
	CaptionParameters CaptionParameters { get; set; }
}
