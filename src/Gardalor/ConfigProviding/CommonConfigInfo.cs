/*
 * Immutable serializable record of one configuration revision: its id, a previous revision id and
 * a timestamp.
 */
using System;

namespace Gardalor.ConfigProviding
{
	/// <summary>
	/// Класс, проксирующий информацию о конфигурации
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public class CommonConfigInfo
	{
		public readonly Guid RevId;
		public readonly DateTime TimeStamp;
		public readonly Guid PrevRevId;

		public CommonConfigInfo(Guid revId, Guid prevRevId, DateTime timeStamp)
		{
			RevId = revId;
			PrevRevId = prevRevId;
			TimeStamp = timeStamp;
		}
	}
}
