/*
 * Metadata store fed with lists of IDetectedObject, read back either at a single DateTime or as a
 * RoutePlanRegistry snapshot.
 */
using System;
using System.Collections.Generic;
using Gardalor;

public interface IArchiveMetadataStore
{
    void AddMetadata(List<IDetectedObject> objects);
    ArchiveMetadata GetMetadataAt(DateTime time);
    RoutePlanRegistry GetMetadataSnapshot();
}
