/*
 * Two process-wide holders of event initiators. SystemInitiatorHolder builds a new
 * SystemEventInitiator from the stored system id on every request, so initiators made before
 * SetSystemId keep the id they were created with. CurrentInitiatorHolder keeps one UserInitiator
 * that its setters replace under a lock.
 */
using Gardalor;
using Gardalor.Events;
using Gardalor.RealTimeFrameProviding;
using System;

public static class SystemInitiatorHolder
{
    private static Guid _systemId = Guid.Empty;
    public static void SetSystemId(Guid systemId)
    {
        _systemId = systemId;
    }

    public static EventInitiator GetInitiator(SystemInitiatorTypes type = SystemInitiatorTypes.Empty)
    {
        // Empty and any value not listed give ClientServer2 with both flags false; Archiving uses
        // the Archiving subsystem and sets the last flag; Server keeps ClientServer2 and sets the
        // first flag.
        switch (type)
        {
            case SystemInitiatorTypes.Empty:
                return new Gardalor.RealTimeFrameProviding.SystemEventInitiator(_systemId, SubSystemTypes.ClientServer2, false, false);
            case SystemInitiatorTypes.Archiving:
                return new Gardalor.RealTimeFrameProviding.SystemEventInitiator(_systemId, SubSystemTypes.Archiving, false, true);
            case SystemInitiatorTypes.Server:
                return new Gardalor.RealTimeFrameProviding.SystemEventInitiator(_systemId, SubSystemTypes.ClientServer2, true, false);
            default:
                return new Gardalor.RealTimeFrameProviding.SystemEventInitiator(_systemId, SubSystemTypes.ClientServer2, false, false);
        }
    }
}

public static class CurrentInitiatorHolder
{
    /// <summary>
    /// The starting value is already a UserInitiator, so the cast in SetUserSubsystemType holds
    /// even before any setter runs.
    /// </summary>
    private static EventInitiator _currentInitiator = new UserInitiator(Guid.Empty, string.Empty, string.Empty, 0, string.Empty);

    private static readonly object syncRoot = new object();

    public static EventInitiator GetInitiator()
    {
        lock (syncRoot)
        {
            return _currentInitiator;
        }
    }

    public static void SetUserInitiator(Guid initiatorId, string ip, string hostName, string externalUsername, string displayName)
    {
        lock (syncRoot)
        {
            // The object is replaced rather than changed, so a reference already returned by
            // GetInitiator keeps its old values.
            _currentInitiator = new UserInitiator(initiatorId, ip, hostName, 0, externalUsername, displayName);
        }
    }

    public static void SetUserSubsystemType(int subsystemType)
    {
        lock (syncRoot)
        {
            // Every value stored in _currentInitiator here is a UserInitiator; the subsystem
            // changes by building a new one with id, ip, host name and external username copied
            // over.
            UserInitiator i = (UserInitiator)_currentInitiator;
            _currentInitiator = new UserInitiator(i.EventInitiatorId, i.Ip, i.HostName, subsystemType, i.ExternalUsername);
        }
    }
}
