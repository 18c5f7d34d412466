using Gardalor.CameraAnalytics.Settings;

namespace Gardalor.CameraAnalytics.Temperature
{
	/// <summary>
	/// The settings of a thermal camera's temperature measuring, with the black body that corrects
	/// its readings.
	/// </summary>
	public class ThermalMeasurementSettings : BaseCameraBuiltInAnalystSettings
	{
		public BlackBodySettings BlackBodySettings { get; set; }
	}
}
