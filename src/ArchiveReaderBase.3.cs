/*
 * Abstract base for archive readers that holds an entry store and several per-channel tables keyed
 * by channel Guid. Duration and GetEntries simply forward to the entry store, while the tables and
 * the loggingEnabled flag are protected for derived readers to use; Close and Dispose are left to
 * them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Gardalor;

public abstract class ArchiveReaderBase : IDisposable, ISeekableSource
{
    protected readonly ArchiveEntryStore entryStore = new ArchiveEntryStore();

    protected readonly Dictionary<Guid, List<FragmentRange>> recordsByChannel = new Dictionary<Guid, List<FragmentRange>>();

    protected readonly Dictionary<Guid, List<SeekLink>> indexByChannel = new Dictionary<Guid, List<SeekLink>>();
    protected readonly Dictionary<Guid, List<SeekLink>> cacheByChannel = new Dictionary<Guid, List<SeekLink>>();

    protected bool loggingEnabled;
    
    protected IMcLogger logger = LogHost.GetLogger2("Mcm");

    public abstract void Close();
    public abstract void Dispose();

    public TimeSpan Duration()
    {
        return entryStore.Duration;
    }

    public ReadOnlyCollection<ArchiveStreamInfo> GetEntries()
    {
        // ReadOnlyCollection wraps the list it is given without copying it and blocks changes only
        // through the wrapper.
        return new ReadOnlyCollection<ArchiveStreamInfo>(
            entryStore.Entries);
    }

    protected void LogIfEnabled(string message)
    {
        if (loggingEnabled)
        {
            logger.LogInfo(message);
        }
    }
}
