/*
 * Immutable carrier for a watchdog firmware version, fixed in the constructor and exposed only
 * through a read-only property.
 */
using System;

namespace Gardalor.ClientServer.Watchdog
{
    /// <summary>
    /// Информация о ревизии железа, прошивке
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class WatchdogInfo
    {
        private readonly int _firmwareVersion;
        
        public int FirmwareVersion
        {
            get { return _firmwareVersion; }
        }

        public WatchdogInfo(int firmwareVersion)
        {
            _firmwareVersion = firmwareVersion;
        }
    }
}
