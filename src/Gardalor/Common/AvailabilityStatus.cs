/*
 * Two-state availability with explicit values; Available is the zero default.
 */
using System;

namespace Gardalor.Common
{
	[Serializable]
	[GardalorSerializable]
	public enum AvailabilityStatus
	{
		Available = 0,
		Unavailable = 1
	}
}
