/*
 * Service implementation that ignores its channels and time range. It returns an already completed
 * task holding an empty list of archive days, so callers get no days without any lookup.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Archiving;

#pragma warning disable 1591
#pragma warning disable 1591
public class StubArchiveDaysService :
    IService,
    ISequenceArchiveDaysService
{
    public Task<List<SequenceArchiveDays>> GetSequenceArchiveDaysAsync(List<Guid> channel, DateTime start, DateTime end)
    {
        return Task.FromResult(new List<SequenceArchiveDays>());
    }
}
#pragma warning restore 1591
