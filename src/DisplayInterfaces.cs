/*
 * Declares display contracts: a prioritized item with label texts, an internal item with UI state
 * flags, and a time and name setter pair.
 */
using System;

public interface IDisplayItem
{
    int Priority { get; }

    string GetLabel();

    string Title { get; }

    string Subtitle { get; }

    string Caption { get; }

    string Tooltip { get; }
}

internal interface IStatefulItem
{
    string Caption { get; }

    /// <summary>
    /// IsEnabled is the only flag with a setter; the rest are read-only.
    /// </summary>
    bool IsEnabled { get; set; }

    bool IsVisible { get; }

    bool IsActive { get; }

    bool IsLocked { get; }

    bool IsExpanded { get; }

    bool IsSelected { get; }
}

public interface ITimedNamedItem
{
    void SetTime(DateTime time);

    void SetName(string name);
}
