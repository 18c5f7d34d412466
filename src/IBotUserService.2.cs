/*
 * Service for messenger bot users. Its async calls fetch, sync, look up by email, register, update
 * and delete users, each returning a bot response. GetCachedBotUsers reads a cached collection,
 * and ClearCache resets that cache.
 */
using Gardalor;
using Gardalor.Config;
using Gardalor.MessengerBotIntegration.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

public interface IBotUserService : IService
{
    Task<BotServiceResponse<ICollection<BotUser>>> GetBotUsersAsync();
    ICollection<BotUser> GetCachedBotUsers();
    Task<BotResponseBase> SyncBotUsers();
    Task<BotServiceResponse<BotUser>> GetBotUserAsync(string email);
    Task<BotResponseBase> RegisterUserAsync(BotUser botUser);
    Task<BotResponseBase> UpdateUserAsync(BotUser botUser);
    Task<BotResponseBase> DeleteUserAsync(BotUser botUser);
    void ClearCache();
}
