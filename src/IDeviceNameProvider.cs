using System;

public interface IDeviceNameProvider
{
    string GetDeviceName(Guid deviceId);

    bool IsDeviceAvailable(Guid deviceId);
}
