#pragma warning disable 1591
using System;

namespace Gardalor.SelfDiagnostics
{
    /// <summary>
    /// Данные провайдера самодиагностики, обнаруживающего сбой приложения в рамках выполнения текущей сессии
    /// обнаружения для генерирования issue ApplicationHasCrashed.
    /// </summary>
    [Serializable, GardalorSerializable]
    internal sealed class ApplicationCrashNotifierTempState
    {
        /// <summary>
        /// Дата последнего обнаружения сбоя основного рабочего процесса во время выполнения текущей сессии самодиагностики.
        /// </summary>        
        public DateTime LastDetectionDataTime { get; set; }
    }
}
