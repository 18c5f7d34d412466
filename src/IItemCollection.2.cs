/*
 * Collection of time intervals with add, remove, lookup at an instant and enumeration; add and
 * remove each return an interval.
 */
using System;
using System.Collections.Generic;

public interface IItemCollection
{
    TimeInterval AddItem(TimeInterval item);

    TimeInterval RemoveItem(TimeInterval item);

    TimeInterval FindAt(DateTime time);

    IEnumerable<TimeInterval> GetItems();
}
