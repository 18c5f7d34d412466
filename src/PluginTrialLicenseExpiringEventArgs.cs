/*
 * Carries a set of plugin trial-license expiring events as event arguments, stored unchanged from
 * the constructor in a public field.
 */
using System;
using System.Collections.Generic;
using Gardalor.RealTimeFrameProviding;

public class PluginTrialLicenseExpiringEventArgs : EventArgs
{
    public IEnumerable<PluginTrialLicenseExpiringEvent> PluginTrialLicenseExpiringEvents;

    public PluginTrialLicenseExpiringEventArgs(IEnumerable<PluginTrialLicenseExpiringEvent> pluginTrialLicenseExpiringEvents)
    {
        this.PluginTrialLicenseExpiringEvents = pluginTrialLicenseExpiringEvents;
    }
}
