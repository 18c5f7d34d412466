/*
 * Defines a serializable exception type with the four usual constructors: empty, message, message
 * plus inner exception, and the protected one used for deserialization.
 */
namespace Gardalor.PlatformDependent.SystemClock.Exceptions
{
	using System;
	using System.Runtime.Serialization;

	[Serializable]
	[GardalorSerializable]
	public class SetSystemTimeException : Exception
	{
		public SetSystemTimeException()
		{
		}

		public SetSystemTimeException(string message) : base(message)
		{
		}

		public SetSystemTimeException(string message, Exception inner) : base(message, inner)
		{
		}

		/// <summary>
		/// Rebuilds the exception from SerializationInfo so binary serialization can round-trip it
		/// across boundaries.
		/// </summary>
		protected SetSystemTimeException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
