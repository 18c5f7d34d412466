using System;
using Gardalor;

/// <summary>
/// Запрос
/// </summary>
public interface Request
{
    /// <summary>
    /// Идентификатор запроса
    /// </summary>
    Guid Id { get; }

    /// <summary>
    /// Адрес сервера
    /// </summary>
    string ServerUrl { get; }

    /// <summary>
    /// Идентификатор архива
    /// </summary>
    Guid ArchiveId { get; }

    /// <summary>
    /// Признак защищённого соединения
    /// </summary>
    bool IsSecure { get; }

    /// <summary>
    /// Идентификатор клиента
    /// </summary>
    Guid ClientId { get; }

    /// <summary>
    /// Имя пользователя
    /// </summary>
    string UserName { get; }

    /// <summary>
    /// Идентификатор сессии
    /// </summary>
    Guid SessionId { get; }

    /// <summary>
    /// Авторизация в системе
    /// </summary>
    AuthInfo Credentials { get; }
}
