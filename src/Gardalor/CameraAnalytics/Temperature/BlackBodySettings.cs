namespace Gardalor.CameraAnalytics.Temperature
{
	/// <summary>
	/// The black body that a thermal camera is calibrated against: where it stands in the frame,
	/// its hottest point and the temperature it is known to have (0 while none is set).
	/// </summary>
	public class BlackBodySettings
	{
		public int BlackBodyAreaXCoordinate { get; set; }

		public int BlackBodyAreaYCoordinate { get; set; }

		public int BlackBodyAreaWidth { get; set; }

		public int BlackBodyAreaHeight { get; set; }

		public int MaxHotSpotXCoordinate { get; set; }

		public int MaxHotSpotYCoordinate { get; set; }

		public float ExpectedBlackBodyTemperatureCelsius { get; set; }
	}
}
