/*
 * Device archive sync is on only when the channel's device type is registered with the
 * DeviceArchive capability and the channel enables archive, device-archive use and
 * synchronization.
 */
using Gardalor.Config;
using Gardalor.IpDevices.Registration;

public class ArchiveSyncPolicy
{
    public static bool DeviceArchiveSynchronizationEnabled(SecChannel chDef)
    {
        DevType_RegInfo regInfo;
        if (!ApplicationHost.CameraCatalog.DevTypeRegInfos.TryGetValue(chDef.DevTypeId, out regInfo))
            return false;

        bool deviceArchiveUsed = regInfo.Capabilities.HasFlag(DevType_Capabilities.DeviceArchive) && chDef.IsUseDeviceArchive;
        return chDef.ArchiveEnabled & deviceArchiveUsed && chDef.DeviceArchiveSynchronization;
    }
}
