/*
 * Mutable holder of UPnP device details; every property is set separately and may stay null.
 */
using System;

public sealed class UpnpDeviceInfo
{
    public string DeviceType { get; set; }

    public string ModelName { get; set; }

    public Uri Location { get; set; }

    public string ServerStatus { get; set; }

    public string Port { get; set; }

    public string Manufacturer { get; set; }
}
