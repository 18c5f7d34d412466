/*
 * Lists three activity levels: active, low-active and inactive.
 */
using System;

namespace Gardalor.Analysis.ActivityMonitoring
{
	[Serializable]
	public enum Activity
	{
		Active = 0,
		LowActive = 1,
		Inactive = 2
	}
}
