namespace Gardalor.Config
{
    /// <summary>
    /// Where the device keeps its own archive: on its SD card, or behind its RTSP/IP archive
    /// interface. See CommonConfig.CheckAndUpgradeIpDeviceConfig.
    /// </summary>
    public enum DeviceStorageType
    {
        RtspIp = 0,
        SdCard = 1,
    }
}
