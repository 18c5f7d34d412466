/// <summary>
/// Service that yields an ArchiveCatalog, either found through a frames-provider locator or
/// returned directly.
/// </summary>
public interface IArchiveLocator : Gardalor.IService
{
    ArchiveCatalog FindArchive(IRawFramesProviderLocator locator);
    ArchiveCatalog GetArchive();
}
