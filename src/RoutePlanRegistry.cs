/*
 * Keeps route plans in insertion order and maps a time to a plan Id. A plan whose inclusive window
 * contains the time is chosen first. Otherwise, times before the first plan or after the last plan
 * fall to that end plan.
 */
using System;
using System.Collections.Generic;
using System.Windows;

public class RoutePlanRegistry
{
    private readonly List<RoutePlan> _plans = new List<RoutePlan>();

    public void AddPlan(Guid planId, List<Point> points, DateTime startTime,
        DateTime endTime)
    {
        // The list is copied, so later edits to the caller's list do not change the stored plan.
        var copy = new List<Point>();
        foreach (var point in points) copy.Add(new Point(point.X, point.Y));
        var plan = new RoutePlan(planId, startTime, endTime, copy);
        _plans.Add(plan);
    }

    public List<RoutePlan> Plans => _plans;

    public Guid FindPlanId(DateTime time)
    {
        for (var i = 0; i < _plans.Count; i++)
        {
            var plan = _plans[i];
            if (time >= plan.StartTime && time <= plan.EndTime)
                return plan.Id;
        }

        // Clamping uses list order, not the earliest start or latest end. For example, with plans
        // 10:00–11:00 and 12:00–13:00, a time of 11:30 matches neither check and falls through to
        // the default return.
        if (_plans.Count > 0)
        {
            if (time < _plans[0].StartTime)
                return _plans[0].Id;

            if (time > _plans[_plans.Count - 1]
                    .EndTime)
                return _plans[_plans.Count - 1].Id;
        }

        return new Guid("00000000-0000-0000-0000-000000000000");
    }
}
