namespace Gardalor.NewArchive
{
    /// <summary>
    /// The key of a channel's stream in the archive, as IMediaReader.CreateStream hands it out and
    /// IArchiveQueryService.LocateRecord takes it back. No caller reads a member of it yet.
    /// </summary>
    public sealed class ArchiveChannelKey
    {
    }
}
