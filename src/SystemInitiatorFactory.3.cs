/*
 * Builds a new SystemEventInitiator on each call, every one carrying the id stored by
 * SetInitiatorId, which stays Guid.Empty until it is set. The requested type picks the subsystem
 * and the two boolean flags.
 */
using System;
using Gardalor;
using Gardalor.Events;
using Gardalor.RealTimeFrameProviding;

public static class SystemInitiatorFactory {
    public static void SetInitiatorId(Guid initiatorId) {
        _initiatorId = initiatorId;
    }

    private static Guid _initiatorId = Guid.Empty;

    public static EventInitiator GetInitiator(SystemInitiatorTypes type = SystemInitiatorTypes.Empty) {
        switch (type) {
            case SystemInitiatorTypes.Empty:
                return new SystemEventInitiator(_initiatorId, SubSystemTypes.System, false, false);
            case SystemInitiatorTypes.Archiving:
                return new SystemEventInitiator(_initiatorId, SubSystemTypes.Archiving, false, true);
            case SystemInitiatorTypes.Server:
                return new SystemEventInitiator(_initiatorId, SubSystemTypes.System, true, false);
        }

        // Type values the switch does not list fall back to the same initiator as Empty.
        return new SystemEventInitiator(_initiatorId, SubSystemTypes.System, false, false);
    }
}
