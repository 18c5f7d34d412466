using Gardalor;
using Gardalor.Config;
using Gardalor.MessengerBotIntegration.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

public interface IBotUserService : IService
{
    /// <summary>
    /// Fetches users from the bot service, while the cached call returns only what is already held
    /// locally.
    /// </summary>
    Task<BotServiceResponse<ICollection<BotUser>>> GetBotUsersAsync();
    ICollection<BotUser> GetCachedBotUsers();
    /// <summary>
    /// Sync, register, update and delete all return the same result type, so callers check each
    /// outcome the same way.
    /// </summary>
    Task<_2WHlUhjVT6jkZE417UFP7r1Samd> SyncBotUsers();
    /// <summary>
    /// Users are looked up by e-mail address.
    /// </summary>
    Task<BotServiceResponse<BotUser>> GetBotUserAsync(string email);
    Task<_2WHlUhjVT6jkZE417UFP7r1Samd> RegisterUserAsync(BotUser botUser);
    Task<_2WHlUhjVT6jkZE417UFP7r1Samd> UpdateUserAsync(BotUser botUser);
    Task<_2WHlUhjVT6jkZE417UFP7r1Samd> DeleteUserAsync(BotUser botUser);
    /// <summary>
    /// Empties the local copy that the cached call reads from.
    /// </summary>
    void ClearCache();
}
