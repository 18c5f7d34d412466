using System;

namespace Gardalor.RealTimeFrameProviding
{
	/// <summary>
	/// Команда, предназначенная для удаленного вызова метода видеоканала, создать соответствующие команды для разных объектов.
	/// Команда модифицирует только локальные переменные канала и не проводит никаких его состояний
	/// </summary>
	[Serializable]
	[GardalorSerializable(11)]
	public abstract class CameraCommand : ChannelCommand {
		/// <summary>
		/// Passes the single channel id through, so an empty id gives a command with no channels.
		/// </summary>
		public CameraCommand(Guid channelId) : base(channelId) {}
	}
}
