/// <summary>
/// Contract that returns a DeviceInfo on each call to GetDeviceInfo.
/// </summary>
public interface IDeviceInfoSource
{
    DeviceInfo GetDeviceInfo();
}
