/*
 * Returns the video fragments for one source within a time range, limited by a maximum object
 * count and given auth info.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Archiving;

public interface IOriginalFragmentsProvider
{
    List<VideoFragment> GetOriginalFragments(Guid srcId, DateTime fromTime, DateTime toTime,
        int maxObjectsNum, AuthInfo authInfo);
}
