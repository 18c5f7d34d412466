/*
 * Writes core events to an event channel and reports whether it is connected. It also creates
 * event channels and returns the archive source for a channel id and archive type.
 */
using Gardalor.RealTimeFrameProviding;

public interface IRealTimeEventWriter
{
    bool IsConnected { get; }

    IEquatableItem EventChannel { get; }

    void WriteEventAsync(CoreEvent coreEvent);

    IFrameWriterStream GetArchiveSource(Gardalor.NewArchive.ArchiveTypes archiveType, System.Guid channelId);

    IEquatableItem CreateEventChannel();
}
