using System;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.IpDevices.Commands
{
    /// <summary>
    /// Move Ptz on programm given coordinates move
    /// </summary>
	[Serializable]
	[GardalorSerializable]
    public class MovePtzCommand : PtzCommand
	{
		/// <summary>
		/// Pan and tilt are relative steps, not absolute positions: pan 5 and tilt -3 means five
		/// steps right and three down.
		/// </summary>
		private int _panStep;
		private int _tiltStep;
		/// <summary>
		/// The stream type selects the camera kind the move is addressed to.
		/// </summary>
		private StreamTypes _streamType;

        /// <summary>
        /// Direction
        /// </summary>
        /// <param name="streamType"></param>
        /// <param name="panStep"></param>
        /// <param name="tiltStep"></param>
        public MovePtzCommand(StreamTypes streamType, int panStep, int tiltStep)
		{
			_panStep = panStep;
			_tiltStep = tiltStep;
			_streamType = streamType;
		}
	
		/// <summary>
		///Тип потока, определяющий тип камеры - mjpeg или h264(http/rtsp)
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
		/// Значение, на которое необходимо сдвинуть камеру в горизонтальном направлении. Положительные числа - сдвиг вправо, отрицательные - влево.
		/// </summary>
        public int PanStep
        {
			get { return _panStep; }
			set { _panStep = value; }
		}

		/// <summary>
		/// Значение, на которое необходимо сдвинуть камеру в вертикальном направлении. Положительные числа - сдвиг вверх, отрицательные - вниз.
		/// </summary>
		public int TiltStep
        {
			get { return _tiltStep; }
			set { _tiltStep = value; }
		}
	}
}
