using System;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.IpDevices.Commands
{
	/// <summary>
	/// Базовый класс PTZ-команд
	/// </summary>
	[Serializable]
	[GardalorSerializable]
    public abstract class PtzCommand : CameraCommand
	{
		public PtzPriorityLevel PtzPriorityLevel
		{
			// An unset level reads as the enum value 0, which also covers data serialized before
			// this field was added.
			get { return (PtzPriorityLevel) _ptzPriorityLevelOrNull.GetValueOrDefault(); }
			set { _ptzPriorityLevelOrNull = (int)value; }
		}

		/// <summary>
		/// OptionalField lets older serialized commands that lack this field still deserialize,
		/// leaving it null.
		/// </summary>
		[System.Runtime.Serialization.OptionalField]
		private int? _ptzPriorityLevelOrNull;

		/// <summary>
		/// Идентификатор взятия приоритета.
		/// [Guid.Empty] - при наличии взятия приоритета, подключение будет спрашивать у сервера айди текущего взятого приоритета
		/// иначе берет идентификатор из команды
		/// </summary>
		public Guid PtzPriorityToken
		{
			// An unset token reads as Guid.Empty, which makes the connection ask the server for
			// the current priority id.
			get { return _ptzPriorityToken.GetValueOrDefault(Guid.Empty); }
			set { _ptzPriorityToken = value; }
		}

		[System.Runtime.Serialization.OptionalField]
		private Guid? _ptzPriorityToken;

        /// <summary>
        /// Base constructor
        /// </summary>
		protected PtzCommand() : base(Guid.Empty)
		{
		}
	}
}
