/*
 * Returns the last activity time as DateTime?, so callers must handle null.
 */
using System;

public interface ILastActivityProvider
{
	DateTime? GetLastActivityTime();
}
