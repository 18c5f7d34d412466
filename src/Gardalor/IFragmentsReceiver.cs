/*
 * Contract returning a source's original video fragments between two times, capped by
 * maxObjectsNum and called with auth info.
 */
using System;
using System.Collections.Generic;

using Gardalor.Archiving;

namespace Gardalor
{
    public interface IFragmentsReceiver
    {
        List<VideoFragment> GetOriginalFragments(Guid srcId, DateTime fromTime, DateTime toTime, int maxObjectsNum, AuthInfo authInfo);
    }
}
