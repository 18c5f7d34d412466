using System;
using System.Collections.Generic;

namespace Gardalor.RealTimeFrameProviding {
	/// <summary>
	/// Команда, предназначенная для удаленного вызова метода видеоканала, создать соответствующие команды для разных объектов.
	/// Команда модифицирует только локальные переменные канала и не проводит никаких его состояний
	/// </summary>
	[Serializable]
	[GardalorSerializable(10)]
	public abstract class ChannelCommand {

		/// <summary>
		/// An empty channelId leaves the list empty, so ChannelId then reads as Guid.Empty.
		/// </summary>
		public ChannelCommand(Guid channelId) {
			if (channelId != Guid.Empty)
				_channelIds.Add(channelId);
		}

		/// <summary>
		/// Stores the caller's list itself, not a copy; a null list makes ChannelId throw.
		/// </summary>
		public ChannelCommand(List<Guid> channelIds) {
			_channelIds = channelIds;
		}

		private List<Guid> _channelIds = new List<Guid>();

		public List<Guid> ChannelIds
		{
			get { return _channelIds; }
			set { _channelIds = value; }
		}

		public Guid ChannelId
		{
			get { return _channelIds.Count == 0 ? Guid.Empty : _channelIds[0]; }
			// Setting ChannelId replaces only the first entry and leaves any other channels in
			// place.
			set
			{
				if (_channelIds.Count == 0)
					_channelIds.Add(value);
				else
					_channelIds[0] = value;
			}
		}

		/// <summary>
		/// Not serialized, so on the receiving side it is 0 until set there.
		/// </summary>
		[NonSerialized]
		public int ClientId;
	}
}
