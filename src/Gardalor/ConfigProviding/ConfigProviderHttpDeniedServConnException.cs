using System;
using System.Runtime.Serialization;
using Gardalor.ClientServer;

namespace Gardalor.ConfigProviding
{
	/// <summary>
	/// Исключения с этим типом бросаются сервером, если он не отвечает на http запрос на получение данных.
	/// </summary>

	[Serializable]
	[GardalorSerializable]
	public class ConfigProviderHttpDeniedServConnException : ConfigProviderServConnException
	{
		public ConfigProviderHttpDeniedServConnException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// The runtime calls this constructor to deserialize the exception. Without it,
		/// deserialization of this serializable exception fails.
		/// </summary>
		protected ConfigProviderHttpDeniedServConnException(
			SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
