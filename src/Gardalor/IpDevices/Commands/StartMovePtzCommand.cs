using System;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.IpDevices.Commands
{
    /// <summary>
    /// Запуск смещения камеры с заданными скоростями
    /// </summary>
	[Serializable]
	[GardalorSerializable]
    public class StartMovePtzCommand : PtzCommand
	{
		/// <summary>
		/// Speeds keep the camera moving, unlike the steps in MovePtzCommand; 0 on an axis stops
		/// that axis.
		/// </summary>
		private int _panSpeed;
		private int _tiltSpeed;
		private StreamTypes _streamType;

        /// <summary>
        /// Создает команду запуска смещения камеры
        /// </summary>
        /// <param name="streamType"></param>
        /// <param name="panSpeed"></param>
        /// <param name="tiltSpeed"></param>
        public StartMovePtzCommand(StreamTypes streamType, int panSpeed, int tiltSpeed)
		{
			// Positive pan moves right and positive tilt moves up, so pan -2 and tilt 4 moves
			// slowly left and faster up.
			_panSpeed = panSpeed;
			_tiltSpeed = tiltSpeed;
			_streamType = streamType;
		}

		/// <summary>
		/// Тип потока, определяющий тип камеры - mjpeg или h264(http/rtsp)
		/// </summary>
		public StreamTypes StreamType
        {
			get
			{
				return _streamType;
			}
			set
			{
				_streamType = value;
			}
		}

		/// <summary>
		/// Скорость в горизонтальном направлении. Положительные числа - сдвиг вправо, отрицательные - влево. Чем больше модуль значения PanSpeed, тем быстрее происходит смещение камеры, значение 0 - остановка.
		/// </summary>
		public int PanSpeed
        {
			get { return _panSpeed; }
			set { _panSpeed = value; }
		}

		/// <summary>
		/// Скорость в вертикальном направлении. Положительные числа - сдвиг вверх, отрицательные - вниз. Чем больше модуль значения TiltSpeed, тем быстрее происходит смещение камеры, значение 0 - остановка. 
		/// </summary>
        public int TiltSpeed
        {
			get { return _tiltSpeed; }
			set { _tiltSpeed = value; }
		}
	}
}
