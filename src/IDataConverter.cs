/// <summary>
/// Turns a parent ArchiveCursor into another ArchiveCursor using a frame time mapper.
/// </summary>
public interface IDataConverter
{
    ArchiveCursor ConvertData(IFrameTimeMapper info, ArchiveCursor parentObject);
}
