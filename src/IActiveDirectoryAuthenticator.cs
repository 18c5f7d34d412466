using Gardalor.Config;
using System.Collections.Generic;

/// <summary>
/// Интерфейс реализации авторизации пользователей
/// </summary>
public interface IActiveDirectoryAuthenticator {
    /// <summary>
    /// Авторизация активной директории с группами
    /// </summary>
    User AuthWithActiveDirectoryGroup(IList<User> configUsersList);
}
