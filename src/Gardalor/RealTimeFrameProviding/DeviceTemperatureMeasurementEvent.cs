using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Событие с данными о температуре тепловизора.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("CE67E3C5-9C8A-4C00-AB2A-6EF6BDC48384")]
    public class DeviceTemperatureMeasurementEvent : RawEvent
    {
        // Массив температур.
        private readonly float[,] _temperatures;

        /// <summary>
        /// Создание класса DeviceTemperatureMeasurementEvent.
        /// </summary>
        /// <param name="temperatures"> Массив температур.</param>
        public DeviceTemperatureMeasurementEvent(float[,] temperatures)
        {
            // The array is stored by reference and not copied, so later changes by the caller show
            // through the property.
            _temperatures = temperatures;
        }

        /// <summary>
        /// Массив температур.
        /// </summary>
        public float[,] Temperatures
        {
            get
            {
                // The same array instance is returned, so callers can change the event's readings.
                return _temperatures;
            }
        }
    }
}
