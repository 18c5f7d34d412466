using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer
{
	/// <summary>
	/// The server refuses connections over plain HTTP (its security settings deny them): the
	/// client is to come back over HTTPS, on SslPort when the server names one.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public class ServerHttpConnectionsDeniedException : ApplicationException
	{
		public ServerHttpConnectionsDeniedException(string message) : base(message)
		{
		}

		protected ServerHttpConnectionsDeniedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			SslPort = info.GetInt32(nameof(SslPort));
		}

		public int SslPort { get; set; }

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue(nameof(SslPort), SslPort);
		}
	}
}
