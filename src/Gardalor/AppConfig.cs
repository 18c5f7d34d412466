/*
 * Plain serializable settings object; a default instance is the fallback when the cloud
 * configuration file is absent or unreadable.
 */
using System;

namespace Gardalor
{
    [Serializable]
    public class AppConfig
    {
        /// <summary>
        /// SslCertPath and SslCertKeyPath are left null here, unlike the two strings set to empty.
        /// </summary>
        public AppConfig()
        {
            RootPassHash = string.Empty;
            AnalyticsServiceProviderUrl = string.Empty;
        }



        public string RootPassHash { get; set; }
        public bool ShouldHardRemoveConfigOnStart { get; set; }
        public string AnalyticsServiceProviderUrl { get; set; }
        public string SslCertPath { get; set; }
        public string SslCertKeyPath { get; set; }
    }
}
