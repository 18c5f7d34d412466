/*
 * Lists a source's video fragments between two times, capped by a maximum count and taking the
 * caller's AuthInfo.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Archiving;

public interface IFragmentProvider
{
    List<VideoFragment> GetOriginalFragments(
        Guid srcId,
        DateTime fromTime,
        DateTime toTime,
        int maxObjectsNum,
        AuthInfo authInfo);
}
