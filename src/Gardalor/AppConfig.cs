using System;

namespace Gardalor
{
    [Serializable]
    class AppConfig : IClientIdentity
    {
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
