/*
 * Holds frame metadata samples over a settable time window, processes incoming samples, and raises
 * events for new samples and archive-mode changes.
 */
using System;
using System.Collections.Generic;

public interface ISampleBuffer
{
    DateTime StartTime { get; set; }
    DateTime EndTime { get; set; }

    /// <summary>
    /// Takes caller-owned lists for the samples and channel ids, and returns a bool.
    /// </summary>
    bool TryGetSamples(DateTime startTime, DateTime endTime, List<IFrameMetadata> samples, List<Guid> channelIds);

    IFrameMetadata Sample { get; }

    event Action<IFrameMetadata> SampleReceived;

    event ArchiveModeChangedHandler ArchiveModeChanged;

    ISampleResult ProcessSample(IFrameMetadata pIoFrame);

    List<Guid> GetChannelIds();

    void Clear();
}
