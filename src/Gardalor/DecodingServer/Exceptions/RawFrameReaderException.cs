/*
 * An exception type with the usual four constructors that carries only a message and an optional
 * inner exception. The protected constructor supports serialization alongside the [Serializable]
 * attribute.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.DecodingServer.Exceptions
{
	[Serializable]
	[GardalorSerializable]
	public class RawFrameReaderException : Exception
	{
		public RawFrameReaderException()
		{
		}
		public RawFrameReaderException(string message) : base(message) { }
		public RawFrameReaderException(string message, Exception inner) : base(message, inner) { }
		protected RawFrameReaderException(
			SerializationInfo info,
			StreamingContext context) : base(info, context) { }
	}
}
