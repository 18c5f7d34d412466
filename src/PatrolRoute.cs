/*
 * Immutable record of one patrol route on a plan over a time span. It holds its ordered points and
 * a count of each directed segment between consecutive points.
 */
using System;
using System.Collections.Generic;


using System.Windows;

public class PatrolRoute
{
	public Guid RouteId
	{
		get
		{
			return _id;
		}
	}


	public Guid PlanId
	{
		get
		{
			return _planId;
		}
	}



	public List<Point> Points
	{
		get
		{
			return _points;
		}
	}


	/// <summary>
	/// Returns the live dictionary built in the constructor; callers can modify it.
	/// </summary>
	public Dictionary<Tuple<Point, Point>,int> SegmentCounts
	{
		get
		{
			return _lines;
		}
	}


	public DateTime StartTime
	{
		get
		{
			return _start;
		}
	}

	public DateTime EndTime
	{
		get
		{
			return _stop;
		}
	}



	#region Private Fields



	private readonly Guid _id;

	private readonly Guid _planId;

	private readonly List<Point> _points = new List<Point>();

	private Dictionary<Tuple<Point, Point>, int> _lines;
	private readonly DateTime _start;
	private readonly DateTime _stop;

	#endregion


	/// <summary>
	/// The point list is kept by reference rather than copied, and each route gets a fresh RouteId.
	/// A null list throws when its Count is read.
	/// </summary>
	public PatrolRoute(Guid planId, DateTime start, DateTime stop, List<Point> temp)
	{
		_id = Guid.NewGuid();
		_planId = planId;
		_start = start;
		_stop = stop;
		_points = temp;

		_lines = new Dictionary<Tuple<Point, Point>, int>();

		// Counts consecutive pairs as directed segments, relying on Tuple equality over Point
		// values. For example points A,B,A,B give (A,B) twice and (B,A) once. Lists with fewer
		// than two points leave the dictionary empty.
		for (int i = 0; i < _points.Count - 1; i++)
		{
			var p1 = _points[i];
			var p2 = _points[i + 1];
			Tuple<Point, Point> pair = new Tuple<Point, Point>(p1, p2);
			if (_lines.ContainsKey(pair))
			{
				_lines[pair]++;
			}
			else
			{
				_lines.Add(pair, 1);
			}
		}
	}

}
