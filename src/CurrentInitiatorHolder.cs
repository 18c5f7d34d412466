using System;
using Gardalor.ClientServer;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Holds the client's current user initiator. Every change builds a new object under the lock, so a
/// caller of GetInitiator never sees a partly updated one.
/// </summary>
public static class CurrentInitiatorHolder
{
    /// <summary>
    /// Текущий пользователь клиента. Используется как источник данных для инициаторов.
    /// </summary>
    static EventInitiator currentInitiator = new UserInitiator(Guid.Empty, string.Empty, string.Empty, 0);

    /// <summary>
    /// Объект синхронизации для поля currentInitiator.
    /// </summary>
    static readonly object _lockObject = new object();

    /// <summary>
    /// Предоставляет текущего пользователя клиента. Потокобезопасен. Если пользователь не задан, то будет предоставлен пустой пользователь.
    /// </summary>
    /// <returns>Пользователь, в контексте которого идет работа.</returns>
    public static EventInitiator GetInitiator()
    {
        lock (_lockObject)
        {
            return currentInitiator;
        }
    }

    /// <summary>
    /// Resets the client number to 0. Call SetCurrentInitiatorType afterwards to set it.
    /// </summary>
    public static void SetUserInitiator(Guid userId, string ip, string hostName)
    {
        lock (_lockObject)
        {
            currentInitiator = new UserInitiator(userId, ip, hostName, 0);
        }
    }

    /// <summary>
    /// Keeps the id, IP and host name of the current initiator and changes only the client number.
    /// </summary>
    public static void SetCurrentInitiatorType(int clientNumber)
    {
        lock (_lockObject)
        {
            // The cast relies on the field only ever holding a UserInitiator, which the
            // initializer and SetUserInitiator ensure.
            var currentUserInitiator = (UserInitiator)currentInitiator;
            currentInitiator = new UserInitiator(currentUserInitiator.EventInitiatorId, 
                currentUserInitiator.Ip, 
                currentUserInitiator.HostName, 
                clientNumber);
        }
    }
}
