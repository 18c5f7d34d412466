/*
 * Read-only view of whether something is active and when that was last checked.
 */
using System;
using Newtonsoft.Json;

public interface IActivityState
{
	bool IsActive { get; }
	DateTime LastChecked { get; }
}
