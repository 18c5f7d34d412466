/// <summary>
/// Read-only device description with an index, a display name and four identifying strings.
/// </summary>
public interface IDeviceInfo
{
    int Index { get; }

    string GetDisplayName();

    string Manufacturer { get; }

    string Model { get; }

    string SerialNumber { get; }

    string FirmwareVersion { get; }
}
