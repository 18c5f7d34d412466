/*
 * Builds event initiators for system-generated events. Each one is stamped with a single
 * process-wide device id, which SetSystemInitiatorId stores and GetInitiator reads on every call.
 */
using System;
using Gardalor;
using Gardalor.Events;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Позволяет получить инициатора события, сгенерированного системой.
/// Для корректной работы необходимо задать DeviceId сервера.
/// </summary>
public static class SystemInitiatorFactory
{
    public static void SetSystemInitiatorId(Guid sserverId) {
        deviceId = sserverId;
    }

    /// <summary>
    /// Stays Guid.Empty until SetSystemInitiatorId runs, so initiators built before that carry an
    /// empty id.
    /// </summary>
    private static Guid deviceId = Guid.Empty;

    public static EventInitiator GetInitiator(SystemInitiatorTypes type = SystemInitiatorTypes.Empty) {
        switch(type) {
            case SystemInitiatorTypes.Archiving:
                return new SystemEventInitiator(deviceId, SubSystemTypes.Archive, archivingInitiator: true);
            case SystemInitiatorTypes.Server:
                return new SystemEventInitiator(deviceId, SubSystemTypes.Server, serverInitiator: true);
            // Empty, and any other type not listed, gets a Server initiator with neither named
            // flag set.
            default:
                return new SystemEventInitiator(deviceId, SubSystemTypes.Server);
        }
    }
}
