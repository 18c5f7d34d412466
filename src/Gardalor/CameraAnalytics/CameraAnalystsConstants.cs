using System;

namespace Gardalor.CameraAnalytics
{
	/// <summary>
	/// Ids of the analysts that run on the camera itself, as a channel's built-in analyst settings
	/// name them (CameraSettingsReader).
	/// </summary>
	public static class CameraAnalystsConstants
	{
		/// <summary>
		/// The camera's temperature measuring, whose readings the server receives with the frames.
		/// </summary>
		public static readonly Guid TemperatureReceivingAnalystGuid = new Guid("5B0E7C1A-3D2F-4E8B-9A61-2C7F4D0B8E35");
	}
}
