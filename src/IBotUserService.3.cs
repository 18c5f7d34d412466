#region

using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Config;
using Gardalor.MessengerBotIntegration.Responses;

#endregion

/// <summary>
/// Bot user operations; async calls report results through response or OperationResult2 objects.
/// </summary>
public interface IBotUserService :IService
{
    /// <summary>
    /// Вернуть пользователей, закешированных для Telegram-бота
    /// </summary>
    Task<BotServiceResponse<ICollection<BotUser>>> GetBotUsersAsync();

    /// <summary>
    /// Получение пользователей (синхронная версия). В случае ошибки метод возвращает пустую коллекцию.
    /// </summary>
    /// <returns>Коллекция доступных для бота пользователей</returns>
    ICollection<BotUser> GetCachedBotUsers();

    /// <summary>
    /// Returns an OperationResult2 without taking any user.
    /// </summary>
    Task<OperationResult2> GetOperationResultAsync();

    /// <summary>
    /// Возвращает данные о пользователе по e-mail
    /// </summary>
    /// <param name="email">E-mail пользователя</param>
    Task<BotServiceResponse<BotUser>> GetBotUserAsync(string email);

    /// <summary>
    /// Регистрация пользователя
    /// </summary>
    /// <param name="botUser">Параметры пользователя</param>
    Task<OperationResult2> RegisterUserAsync(BotUser botUser);

    /// <summary>
    /// Обновить данные о пользователе
    /// </summary>
    /// <param name="botUser">Параметры пользователя</param>
    Task<OperationResult2> UpdateUserAsync(BotUser botUser);

    /// <summary>
    /// Удалить данные о пользователе
    /// </summary>
    /// <param name="botUser">Параметры пользователя</param>
    Task<OperationResult2> DeleteUserAsync(BotUser botUser);

    /// <summary>
    /// Empties the cache read by GetCachedBotUsers.
    /// </summary>
    void ClearBotUserCache();
}
