namespace Gardalor.CameraAnalytics.Settings
{
	/// <summary>
	/// All built-in analyst settings of one channel, as its JSON holds them.
	/// </summary>
	public class CameraBuiltInAnalystSettingsHolder
	{
		public BaseCameraBuiltInAnalystSettings[] CameraBuiltInAnalystsSettings { get; set; }
	}
}
