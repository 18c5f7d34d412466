using System;
using System.Runtime.Serialization;

namespace Gardalor.Schema
{
	/// <summary>
	/// Marked serializable so the exception can cross serialization boundaries; the protected
	/// constructor below is what restores it.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public class SchemaAttributeNotFoundException : GardalorException
	{
		public SchemaAttributeNotFoundException()
		{
		}

		public SchemaAttributeNotFoundException(string message)
			: base(message)
		{
		}

		public SchemaAttributeNotFoundException(string message, Exception inner)
			: base(message, inner)
		{
		}

		/// <summary>
		/// Deserialization constructor, required by ISerializable-based exception serialization.
		/// </summary>
		protected SchemaAttributeNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
