/*
 * Keeps patrol routes in insertion order and maps a time to a route id.
 */
using System;
using System.Collections.Generic;

using System.Windows;

public class PatrolRouteRegistry
{
	/// <summary>
	/// Returns the live list, so changes made by callers affect lookups.
	/// </summary>
	public List<PatrolRoute> Routes
	{
		get
		{
			return _frameParts;
		}
	}



	#region Private fields



	private List<PatrolRoute> _frameParts = new List<PatrolRoute>();

	#endregion

	/// <summary>
	/// Copies the points into a new list before building the route, so later edits to the caller's
	/// list do not reach the route; a null list throws.
	/// </summary>
	public void AddRoute(Guid plan,List<Point> points,DateTime start, DateTime stop)
	{
		List<Point> _points = new List<Point>();

		foreach(var item in points)
		{
			_points.Add(new Point(item.X, item.Y));	
		}

		PatrolRoute temp = new PatrolRoute(plan, start, stop, _points);

		_frameParts.Add(temp);
	}

	/// <summary>
	/// Returns the first route, in list order, whose inclusive start-to-end span contains the time.
	/// If none contains it, a time before the first route's start maps to the first route and a
	/// time after the last route's end maps to the last. Otherwise, including when the list is
	/// empty, an empty Guid is returned. For example with routes 10:00–10:30 and 11:00–11:30, 09:00
	/// gives the first, 12:00 the last, and 10:45 the empty Guid.
	/// </summary>
	public Guid FindRouteId(DateTime time)
	{
		for (int i = 0; i < _frameParts.Count; i++)
		{
			var item = _frameParts[i];

			if (time >= item.StartTime && time <= item.EndTime)
			{
				return item.RouteId;
			}
		}

		if (_frameParts.Count > 0)
		{
			if (time < _frameParts[0].StartTime)
			{
				return _frameParts[0].RouteId;
			}

			if (time > _frameParts[_frameParts.Count - 1].EndTime)
			{
				return _frameParts[_frameParts.Count - 1].RouteId;
			}
		}

		return new Guid("00000000-0000-0000-0000-000000000000");
	}


}
