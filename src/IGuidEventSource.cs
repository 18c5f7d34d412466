/*
 * Exposes a DeviceRemoved event that passes a Guid to its subscribers.
 */
using System;

public interface IGuidEventSource
{
    event Action<Guid> DeviceRemoved;
}
