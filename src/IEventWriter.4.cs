/*
 * Reports whether the archive is enabled, writes core events through an async call, and hands out
 * archive writers by type and id as well as relation checkers.
 */
using System;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

public interface IEventWriter
{
    bool IsArchiveEnabled { get; }

    IRelationChecker RelationChecker { get; }

    void WriteEventAsync(CoreEvent coreEvent);

    IFrameWriter2 GetArchive(ArchiveTypes archiveType, Guid archiveId);

    IRelationChecker GetDefaultWriter();
}
