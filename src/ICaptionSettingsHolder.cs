using Gardalor;
using Gardalor.Config;

// ReSharper disable once CheckNamespace
public interface ICaptionSettingsHolder : IService
{
	/// <summary>
	/// Settable, so the caption parameters are replaced as a whole object.
	/// </summary>
	CaptionParameters CaptionParameters { get; set; }
}
