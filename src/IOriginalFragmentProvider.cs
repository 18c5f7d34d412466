/*
 * Contract returning video fragments for a source id between two times, given a maximum object
 * count and auth info.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Archiving;

public interface IOriginalFragmentProvider
{
	List<VideoFragment> GetOriginalFragments(Guid srcId, DateTime fromTime, DateTime toTime, int maxObjectsNum, AuthInfo authInfo);
}
