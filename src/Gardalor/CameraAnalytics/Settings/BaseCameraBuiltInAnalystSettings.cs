using System;

namespace Gardalor.CameraAnalytics.Settings
{
	/// <summary>
	/// The settings of one analyst built into a camera, kept as JSON on the channel
	/// (SecChannel.CameraBuiltInAnalystSettingsJson); an analyst with settings of its own derives
	/// from this.
	/// </summary>
	public class BaseCameraBuiltInAnalystSettings
	{
		public Guid Id { get; set; }

		public bool IsAnalystEnabled { get; set; }
	}
}
