using System;
using System.Windows;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.IpDevices.Commands
{
    /// <summary>
    /// Показать прямоугольник на видеокадре
    /// </summary>
	[Serializable]
	[GardalorSerializable]
    public class ShowRectPtzCommand : PtzCommand
	{
		/// <summary>
		/// Rect is given in the coordinates of FrameSize, so both must come from the same frame.
		/// </summary>
		private Size _frameSize;
		private Rect _rect;
		private StreamTypes _streamType;

       /// <summary>
       /// Показать прямоугольник
       /// </summary>
       /// <param name="streamType"></param>
       /// <param name="rect"></param>
       /// <param name="frameSize"></param>
        public ShowRectPtzCommand(StreamTypes streamType, Rect rect, Size frameSize)
		{
			_rect = rect;
			_frameSize = frameSize;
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
		/// Прямоугольник, на который должен указывать центр изображения камеры после обработки команды
		/// </summary>
        public Rect Rect
        {
			get { return _rect; }
			set { _rect = value; }
		}

		/// <summary>
		/// Размер изображения, с которого происходит выделение прямоугольника (Rect)
		/// </summary>
        public Size FrameSize
        {
			get { return _frameSize; }
			set { _frameSize = value; }
		}
	}
}
