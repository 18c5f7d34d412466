using System;

namespace Gardalor.IpDevices.Commands
{
	/// <summary>
	/// Команда остановки обхода.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
    public class StopTourPtzCommand : TourPtzCommand
	{
        /// <summary>
        /// Команда остановки обхода
        /// </summary>
		public StopTourPtzCommand()
		{
		}

        /// <summary>
        /// Команда остановки обхода с указанным идентификатором
        /// </summary>
		public StopTourPtzCommand(Guid tourId)
		{
			TourId = tourId;
		}


        /// <summary>
        /// Идентификатор тура. Возможные значения:
        /// * Guid.Empty для остановки всех работающих туров
        /// * Конкретный Id обхода для остановки нужного
        /// </summary>
		public readonly Guid TourId;
	}
}
