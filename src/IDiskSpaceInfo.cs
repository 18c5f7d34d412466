/// <summary>
/// Disk capacity snapshot giving total and free sizes as long values.
/// </summary>
public interface IDiskSpaceInfo
{
    long TotalBytes { get; }
    long FreeBytes { get; }
}
