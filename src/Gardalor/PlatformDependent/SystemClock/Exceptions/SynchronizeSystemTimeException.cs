/*
 * Declares a serializable exception type that adds no members of its own, so only the Exception
 * base stores its message and inner exception.
 */
namespace Gardalor.PlatformDependent.SystemClock.Exceptions
{
	using System;
	using System.Runtime.Serialization;

	[Serializable]
	[GardalorSerializable]
	public class SynchronizeSystemTimeException : Exception
	{
		public SynchronizeSystemTimeException()
		{
		}

		public SynchronizeSystemTimeException(string message) : base(message)
		{
		}

		public SynchronizeSystemTimeException(string message, Exception inner) : base(message, inner)
		{
		}

		/// <summary>
		/// Needed by formatters that deserialize through a (SerializationInfo, StreamingContext)
		/// constructor.
		/// </summary>
		protected SynchronizeSystemTimeException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
