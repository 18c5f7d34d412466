/*
 * Reads one archive's media. CreateStream takes a time and a SearchTypes and returns an
 * ArchiveChannelKey. FindFragments and FindArchiveDateTimeIntervals cover a from-to range, while
 * FindFragmentsRude takes a single time. Every time parameter is named as UTC.
 */
using Gardalor.Archiving;
using System;
using System.Collections.Generic;

namespace Gardalor.NewArchive
{
    public interface IMediaReader<out TDescription> : IDisposable where TDescription : struct
    {
        TDescription Description { get; }

        ArchiveChannelKey CreateStream(DateTime searchTimeUtc, SearchTypes searchType);
        List<RecordFragment> FindFragments(DateTime fromTimeUtc, DateTime toTimeUtc);
        List<RecordFragment> FindFragmentsRude(DateTime queryTimeUtc);
        List<ArchiveDateTimeInterval> FindArchiveDateTimeIntervals(DateTime fromtTimeUtc, DateTime toTimeUtc);
    }
}
