/*
 * Raises an event that carries the Guid of a changed device.
 */
using System;

public interface IDeviceChangeNotifier
{
    event Action<Guid> DeviceChanged;
}
