using System;
using System.Windows;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.IpDevices.Commands
{
    /// <summary>
    /// Move to rect
    /// </summary>
	[Serializable]
	[GardalorSerializable]
    public class MoveToPtzCommand : PtzCommand
	{
		/// <summary>
		/// FrameSize gives the scale for Point, so the point only has meaning against the frame it
		/// was picked from.
		/// </summary>
		private Size _frameSize;
		/// <summary>
		/// For a 640x480 frame, a point at 320,240 is the current center.
		/// </summary>
		private Point _point;
		private StreamTypes _streamType;

       /// <summary>
       /// Default creator
       /// </summary>
       /// <param name="streamType"></param>
       /// <param name="point"></param>
       /// <param name="frameSize"></param>
        public MoveToPtzCommand(StreamTypes streamType, Point point, Size frameSize)
		{
			_point = point;
			_frameSize = frameSize;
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
		/// Точка, в которую должен указывать центр изображения камеры после обработки команды 
		/// </summary>
        public Point Point
        {
			get { return _point; }
			set { _point = value; }
		}

		/// <summary>
		/// Размер изображения, с которого происходит выделение точки (Point) 
		/// </summary>
        public Size FrameSize
        {
			get { return _frameSize; }
			set { _frameSize = value; }
		}
	}
}
