/*
 * Downloads the full description of a device found by SSDP discovery. Each call uses a fresh
 * HttpClient whose Timeout bounds the request. Any failure is logged and returned as null rather
 * than thrown.
 */
namespace Gardalor.Upnp
{
    using System;
    using System.Net.Http;
    using System.Threading.Tasks;

    using Rssdp;

    /// <summary>
    /// Предоставляет методы для получения информации об устройстве
    /// </summary>
    public sealed class DeviceInfoGetter : ISsdpDeviceFetcher
    {
        public async Task<SsdpDevice> GetAsync(DiscoveredSsdpDevice discoveredSsdpDevice, TimeSpan timeout)
        {
            // This check runs outside the try block, so a null device throws instead of yielding
            // null.
            if (discoveredSsdpDevice == null)
                throw new ArgumentNullException(nameof(discoveredSsdpDevice));

            try
            {
                using (var httpClient = new HttpClient())
                {
                    httpClient.Timeout = timeout;
                    return await discoveredSsdpDevice.GetDeviceInfo(httpClient);
                }
            }
            catch (Exception)
            {
                Logging.Logger
                    .LogError($"Error when receiving information from the device: {discoveredSsdpDevice.DescriptionLocation}");
                return null;
            }
        }
    }
}
