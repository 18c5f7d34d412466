/*
 * Decides whether a channel's device-side archive is synchronized, from the device type's export
 * capability and three channel settings.
 */
using Gardalor.Config;
using Gardalor.IpDevices.Registration;

public class ArchiveSyncPolicy
{
    public static bool DeviceArchiveSynchronizationEnabled(SecChannel chDef)
    {
        // An unregistered device type disables synchronization.
        if (!ApplicationHost.Host.DevTypes.TryGetValue(chDef.DevTypeId, out DevType_RegInfo devTypeRegInfo))
        {
            return false;
        }

        bool canDeviceArchiveExists = devTypeRegInfo.Capabilities.HasFlag(DevType_Capabilities.Export) && chDef.IsUseDeviceArchive;
        return chDef.ArchiveEnabled && canDeviceArchiveExists && chDef.DeviceArchiveSynchronization;
    }
}
