/*
 * Returns the original video fragments of a source between two times, taking a maximum object
 * count and the caller's auth info.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Archiving;

public interface IArchiveFragmentProvider
{
    List<VideoFragment> GetOriginalFragments(Guid srcId, DateTime fromTime, DateTime toTime, int maxObjectsNum,
        AuthInfo authInfo);
}
