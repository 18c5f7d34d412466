/*
 * An exception derived from GardalorException with the standard constructors. The protected
 * constructor that takes SerializationInfo and StreamingContext lets it be rebuilt when
 * deserialized.
 */
using System;

namespace Gardalor.ClientServer
{
	/// <summary>
	/// ServerRequestException
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public class ServerRequestException : GardalorException
	{
		public ServerRequestException()
		{
		}
		public ServerRequestException(string message)
			: base(message)
		{
		}

		public ServerRequestException(string message, Exception inner)
			: base(message, inner)
		{
		}

		protected ServerRequestException(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
				: base(info, context)
		{ }
	}
}
