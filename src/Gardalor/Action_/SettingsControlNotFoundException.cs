/*
 * Exception type with the usual message and inner-exception constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.Action_
{
	[Serializable]
	[GardalorSerializable]
	public class SettingsControlNotFoundException : Exception
	{
		public SettingsControlNotFoundException()
		{
		}

		public SettingsControlNotFoundException(string message) : base(message)
		{
		}

		public SettingsControlNotFoundException(string message, Exception inner) : base(message, inner)
		{
		}

		/// <summary>
		/// Lets the exception be rebuilt from SerializationInfo when it is deserialized.
		/// </summary>
		protected SettingsControlNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
