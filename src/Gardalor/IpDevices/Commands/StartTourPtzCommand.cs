using System;

namespace Gardalor.IpDevices.Commands
{
    /// <summary>
    /// Команда, инициирующая запуск обхода.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class StartTourPtzCommand : TourPtzCommand
    {
        /// <summary>
        /// Инициирует запуск обхода с tourId
        /// </summary>
        /// <param name="tourId"></param>
        public StartTourPtzCommand(Guid tourId)
        {
            // The tour id is fixed at construction because the field is readonly.
            this.TourId = tourId;
        }

        /// <summary>
        /// Идентификатор обхода, подлежащего запуску.
        /// </summary>
        public readonly Guid TourId;
    }
}
