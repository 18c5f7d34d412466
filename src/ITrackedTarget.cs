/*
 * A tracked target with an id and group id, last-seen time, state, WPF rectangle position and
 * frame part link.
 */
using Gardalor.Archiving;
using System;
using System.Windows;

public interface ITrackedTarget
{
    Guid Id { get; }

    Guid GroupId { get; }

    DateTime LastSeen { get; }

    TrackedTargetState State { get; }

    Rect Position { get; }

    FramePartLink PartLink { get; }
}
