/*
 * Records a push request on a given port with a new random id and its UTC creation time;
 * AnswerTime stays null until it is set.
 */
using System;
using JetBrains.Annotations;

namespace Gardalor.ClientServer.Push
{
	[Serializable]
	[GardalorSerializable]
	public class PushRequest
	{
		public PushRequest(int port)
		{
			Id = Guid.NewGuid();
			Port = port;
			CreateTime = DateTime.UtcNow;
			AnswerTime = null;
		}

		public readonly Guid Id;

		public readonly int Port;

		public readonly DateTime CreateTime;

		[UsedImplicitly]
		public DateTime? AnswerTime;
	}
}
