/// <summary>
/// Single-method contract returning an IDiskSpaceInfo with total and free space.
/// </summary>
public interface IDiskSpaceProvider
{
    IDiskSpaceInfo GetDiskSpace();
}
