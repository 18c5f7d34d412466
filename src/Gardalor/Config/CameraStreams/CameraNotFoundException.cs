/*
 * Exception raised when no channel configuration exists for a camera id; its constructors only
 * forward message, inner exception or serialization data to GardalorException.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.Config.CameraStreams
{
	[Serializable]
	[GardalorSerializable]
	public class CameraNotFoundException : GardalorException
	{
		public CameraNotFoundException()
		{ }
		
		public CameraNotFoundException(string message) : base(message)
		{ }

		public CameraNotFoundException(string message, Exception inner) : base(message, inner)
		{ }

		protected CameraNotFoundException(SerializationInfo info,
			StreamingContext context) : base(info, context)
		{ }
	}
}
