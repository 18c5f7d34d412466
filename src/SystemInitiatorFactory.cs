/*
 * Builds SystemEventInitiator objects that carry the configuration user id stored by
 * SetSystemInitiatorId, or Guid.Empty until that method is called. Each GetInitiator call returns
 * a new object built from the id held at that moment.
 */
using System;

using Gardalor;
using Gardalor.Events;
using Gardalor.RealTimeFrameProviding;

public static class SystemInitiatorFactory
{
    public static void SetSystemInitiatorId(Guid userId)
    {
        _currentConfigurationUserGuid = userId;
    }

    public static EventInitiator GetInitiator(SystemInitiatorTypes type = SystemInitiatorTypes.Empty)
    {
        switch (type)
        {
            case SystemInitiatorTypes.Archiving:
                return new SystemEventInitiator(_currentConfigurationUserGuid, SubSystemTypes.Archive, false, true);
            case SystemInitiatorTypes.Server:
                return new SystemEventInitiator(_currentConfigurationUserGuid, SubSystemTypes.Server, true, false);
        }
        // Empty, and any type not listed above, gets the Server subsystem with both flags false.
        return new SystemEventInitiator(_currentConfigurationUserGuid, SubSystemTypes.Server, false, false);
    }

    private static Guid _currentConfigurationUserGuid = Guid.Empty;
}
