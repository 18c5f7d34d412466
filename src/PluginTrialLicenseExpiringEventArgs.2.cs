/*
 * Event data that carries the trial-licence-expiring events for plugins.
 */
using System.Collections.Generic;
using RealTimeFrameProviding = Gardalor.RealTimeFrameProviding;

public class PluginTrialLicenseExpiringEventArgs : System.EventArgs
{
	/// <summary>
	/// A public field set only by the constructor, which stores the sequence as given.
	/// </summary>
	public IEnumerable<RealTimeFrameProviding.PluginTrialLicenseExpiringEvent> PluginTrialLicenseExpiringEvents;

	public PluginTrialLicenseExpiringEventArgs(IEnumerable<RealTimeFrameProviding.PluginTrialLicenseExpiringEvent> pluginTrialLicenseExpiringEvents)
	{
		PluginTrialLicenseExpiringEvents = pluginTrialLicenseExpiringEvents;
	}
}
