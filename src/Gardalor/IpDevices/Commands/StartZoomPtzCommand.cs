using System;

namespace Gardalor.IpDevices.Commands
{
	/// <summary>
	/// Команда запуска увеличения или уменьшения (в зависимости от знака значения zoomSpeed) масштаба
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public class StartZoomPtzCommand : PtzCommand
	{
		/// <summary>
		/// Positive values zoom in and negative values zoom out; the magnitude sets the speed and
		/// the zoom continues until stopped.
		/// </summary>
		private int zoomSpeed;

		/// <summary>
		/// Создает экземпляр StartZoomPtzCommand
		/// </summary>
		/// <param name="zoomSpeed">Скорость, с которой будет меняться масштаб. Отрицательные значения для уменьшения, положительные - для увеличения.</param>
		public StartZoomPtzCommand(int zoomSpeed)
		{
			this.zoomSpeed = zoomSpeed;
		}
		/// <summary>
		/// Скорость, с которой будет меняться масштаб. Отрицательные значения для уменьшения, положительные - для увеличения.
		/// </summary>
		public int ZoomSpeed
		{
			get { return zoomSpeed; }
			set { zoomSpeed = value; }
		}
	}
}
