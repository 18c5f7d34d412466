/*
 * Keeps one process-wide event initiator, at first a user initiator with an empty id and empty
 * strings; every read and write takes the same lock and swaps in a new object.
 */
using System;
using Gardalor.RealTimeFrameProviding;

public static class CurrentInitiatorHolder {
    private static EventInitiator _currentInitiator = new UserInitiator(Guid.Empty, string.Empty, string.Empty);

    private static readonly object _lock = new object();

    public static EventInitiator GetInitiator() {
        lock (_lock) {
            return _currentInitiator;
        }
    }


    public static void SetUserInitiator(Guid userId, string ip, string hostName) {
        lock (_lock) {
            _currentInitiator = new UserInitiator(userId, ip, hostName);
        }
    }

    public static void SetInitiatorType(int clientNumber) {
        lock (_lock) {
            // The cast holds because only UserInitiator instances are ever stored here; the id, IP
            // and host name carry over and only the client number is added.
            var uInitiator = (UserInitiator) _currentInitiator;
            _currentInitiator = new UserInitiator(uInitiator.EventInitiatorId, uInitiator.Ip, uInitiator.HostName, clientNumber);
        }
    }
}
