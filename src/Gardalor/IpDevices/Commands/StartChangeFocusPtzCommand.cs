using System;

namespace Gardalor.IpDevices.Commands
{
	/// <summary>
	/// Команда запуска прибавления или убавления (в зависимости от знака значения speed) фокуса
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public class StartChangeFocusPtzCommand : PtzCommand
	{
		/// <summary>
		/// The sign sets the direction and the magnitude sets the speed; the change keeps running
		/// until another command ends it.
		/// </summary>
		private int speed;

		/// <summary>
		/// Создает экземпляр StartChangeFocusPtzCommand
		/// </summary>
		/// <param name="speed">Скорость, с которой будет меняться фокус. Отрицательные значения для уменьшения, положительные - для увеличения фокуса.</param>
		public StartChangeFocusPtzCommand(int speed)
		{
			this.speed = speed;
		}
		/// <summary>
		/// Скорость, с которой будет меняться фокус камеры. Отрицательные значения для уменьшения, положительные - для увеличения фокуса.
		/// </summary>
		public int Speed
		{
			get { return speed; }
			set {speed = value; }
		}
	}
}
