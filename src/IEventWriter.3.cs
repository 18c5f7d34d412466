/*
 * Writes core events asynchronously and reports whether it is connected. It also hands out archive
 * frame buffers by archive type and channel, and peer comparers for the current and default
 * channel.
 */
using Gardalor;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;
using System;

public interface IEventWriter
{
    bool IsConnected { get; }

    IPeerComparer Channel { get; }

    void WriteEventAsync(CoreEvent coreEvent);

    IFrameBuffer GetArchive(ArchiveTypes archiveType, Guid channelId);

    IPeerComparer GetDefaultChannel();
}
