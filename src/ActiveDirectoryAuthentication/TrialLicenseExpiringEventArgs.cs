/*
 * Event arguments carrying the plugin trial licenses that are about to expire.
 */
namespace ActiveDirectoryAuthentication
{
    using System;
    using System.Collections.Generic;

    using Gardalor;
    using Gardalor.RealTimeFrameProviding;
    using Gardalor.Util;

    using GisLogging;

    public class TrialLicenseExpiringEventArgs : EventArgs
    {
        public IEnumerable<PluginTrialLicenseExpiringEvent> ExpiringLicenses;

        public TrialLicenseExpiringEventArgs(IEnumerable<PluginTrialLicenseExpiringEvent> expiringLicenses)
        {
            // Keeps the sequence reference as passed; a deferred query is evaluated again each
            // time it is enumerated.
            ExpiringLicenses = expiringLicenses;
        }
    }
}
