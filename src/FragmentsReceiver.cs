/*
 * Contract returning video fragments for one source between two times, capped by maxObjectsNum and
 * tied to caller authorization.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Archiving;

public interface FragmentsReceiver
{
	List<VideoFragment> GetOriginalFragments(Guid srcId, DateTime fromTime, DateTime toTime, int maxObjectsNum, AuthInfo authInfo);
}
