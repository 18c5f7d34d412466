// Stand-in for the NuGet package Rssdp (SSDP discovery), which no registry here serves: a device
// as an SSDP answer or notification told of it, and the download of its description document.
// Written from its callers, Gardalor/Upnp/ServerLocator.cs and DeviceInfoGetter.cs.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Rssdp
{
    public sealed class DiscoveredSsdpDevice
    {
        internal DiscoveredSsdpDevice(string usn, string notificationType, Uri descriptionLocation, TimeSpan cacheLifetime, DateTimeOffset asAt)
        {
            Usn = usn;
            NotificationType = notificationType;
            DescriptionLocation = descriptionLocation;
            CacheLifetime = cacheLifetime;
            AsAt = asAt;
        }

        public string Usn { get; }

        public string NotificationType { get; }

        public Uri DescriptionLocation { get; }

        /// <summary>
        /// How long the device's last message stays valid; zero when it gave no max-age.
        /// </summary>
        public TimeSpan CacheLifetime { get; }

        public DateTimeOffset AsAt { get; }

        internal bool IsExpired => CacheLifetime > TimeSpan.Zero && AsAt + CacheLifetime < DateTimeOffset.Now;

        /// <summary>
        /// Downloads the description from DescriptionLocation. The device returned is the one the
        /// USN names (its UDN comes before "::"), which may be embedded in the root device.
        /// </summary>
        public async Task<SsdpDevice> GetDeviceInfo(HttpClient downloadHttpClient)
        {
            if (downloadHttpClient == null)
                throw new ArgumentNullException(nameof(downloadHttpClient));

            var description = await downloadHttpClient.GetStringAsync(DescriptionLocation).ConfigureAwait(false);
            var rootDevice = SsdpDevice.Parse(description);
            var udn = Usn.Split(new[] { "::" }, 2, StringSplitOptions.None)[0];
            return rootDevice.Find(udn) ?? rootDevice;
        }
    }
}
