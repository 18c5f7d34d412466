/// <summary>
/// Source of the archive thinning depth that ArchiveThinningChecker watches; the checker raises an
/// issue when the value grows between updates.
/// </summary>
public interface IChannelAnalyser
{
    int ThinningDepth { get; }
}
