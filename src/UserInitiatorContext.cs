/*
 * Keeps one user event initiator per thread. Command handling sets it with SetUserInitiator and
 * optionally SetUserType, and later calls to GetInitiator on the same thread return it.
 */
using System;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Позволяет получить инициатора пользовательского события.
/// Должно устанавливаться при обработке пользовательских команд.
/// Поддерживает корректную обработку в многопоточной среде.
/// </summary>
public static class UserInitiatorContext
{
    /// <summary>
    /// A ThreadStatic initializer runs only on the thread that first touches the class, so other
    /// threads start with null, and Current fills that in.
    /// </summary>
    [ThreadStatic]
    private static EventInitiator currentInitiator = new UserInitiator(Guid.Empty, string.Empty, string.Empty, 0);

    private static object syncRoot = new object();

    /// <summary>
    /// On first use, gives the calling thread a default initiator with an empty id, ip and host
    /// name and a final value of 0.
    /// </summary>
    private static EventInitiator Current() {
        if (currentInitiator == null) {
            currentInitiator = new UserInitiator(Guid.Empty, string.Empty, string.Empty, 0);
        }
        return currentInitiator;
    }

    public static EventInitiator GetInitiator() {
        lock(syncRoot) {
            return Current();
        }
    }

    public static void SetUserInitiator(Guid userId, string ip, string hostName) {
        lock(syncRoot) {
            currentInitiator = new UserInitiator(userId, ip, hostName, 0);
        }
    }

    /// <summary>
    /// Rebuilds the thread's initiator, keeping its id, ip and host name and replacing the last
    /// value. The cast requires the current initiator to be a UserInitiator.
    /// </summary>
    public static void SetUserType(int encryptionMethod) {
        lock(syncRoot) {
            UserInitiator userInititator = (UserInitiator)Current();

            currentInitiator = new UserInitiator(userInititator.EventInitiatorId, userInititator.Ip, userInititator.HostName, encryptionMethod);
        }
    }
}
