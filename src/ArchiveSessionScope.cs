/*
 * Wraps an ArchiveSessionData as an archive item, passing its header source id and archive frame
 * id to the base; disposing the scope releases nothing.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Collections.Concurrent;

public class ArchiveSessionScope : ArchiveItemBase
{
    public readonly ArchiveSessionData SessionData;

    public ArchiveSessionScope(ArchiveSessionData getArchiveSdk)
        : base(getArchiveSdk.Header.SourceId, getArchiveSdk.Archive.FrameId)
    {
        this.SessionData = getArchiveSdk;
    }

    public override void Dispose()
    {
    }
}
