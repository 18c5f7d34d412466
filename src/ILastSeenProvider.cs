/*
 * Returns a last-seen time, or null when none is available.
 */
using System;

public interface ILastSeenProvider
{
	DateTime? GetLastSeenTime();
}
