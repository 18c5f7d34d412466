/*
 * Exception type for watchdog logic failures, such as initializing it twice; each constructor
 * forwards to the base class, and the protected one supports runtime serialization.
 */
using System;

namespace Gardalor.Nvr.Watchdog
{
	[Serializable]
	public class WatchdogInternalException : GardalorException
	{
		public WatchdogInternalException()
		{
		}

		public WatchdogInternalException(string message) : base(message)
		{
		}

		public WatchdogInternalException(string message, Exception inner) : base(message, inner)
		{
		}

		protected WatchdogInternalException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
