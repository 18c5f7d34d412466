/*
 * Stores patrol routes built from trajectory points and answers route lookups by time.
 */
using System;
using System.Collections.Generic;

public interface IPatrolRouteStore
{
	void UpdateRoutes(List<TrajectoryPoint> points);

	TrajectoryInfo FindRoute(DateTime time);

	PatrolRouteRegistry GetRouteRegistry();
}
