/*
 * Decides whether a channel should synchronize its archive from the device. The device type must
 * be registered with the Archive capability, and the channel must enable archiving, device archive
 * use and device archive synchronization.
 */
using Gardalor.Config;
using Gardalor.IpDevices.Registration;

namespace Common.Cameras.Settings
{
    public class ArchiveSyncPolicy
    {
        public static bool DeviceArchiveSynchronizationEnabled(Gardalor.Config.SecChannel chDef)
        {
            DevType_RegInfo devTypeInfo;
            // An unregistered device type yields false before any channel flag is checked.
            if (!AnalystRegistry._vDJamlIx18Wrc2z78k5jgZWUsSb._r7Cz1zDrJV1Xn0muzntLeGcvUUf.TryGetValue(chDef.DevTypeId, out devTypeInfo)) return false;
            bool isDevSupportDeviceArchive = devTypeInfo.Capabilities.HasFlag(DevType_Capabilities.Archive) && chDef.IsUseDeviceArchive;
            return chDef.ArchiveEnabled && isDevSupportDeviceArchive && chDef.DeviceArchiveSynchronization;
        }
    }
}
