using System;
using System.Windows;
using Gardalor.Archiving;

// ReSharper disable once CheckNamespace
// ReSharper disable once InconsistentNaming
public interface ArchiveEventItem
{
	System.Guid Id { get; }

	System.Guid ChannelId { get; }

	DateTime Timestamp { get; }

	/// <summary>
	/// A System.Windows Rect, so its coordinates are doubles.
	/// </summary>
	Rect Position { get; }

	FramePartLink Link { get; }
}
