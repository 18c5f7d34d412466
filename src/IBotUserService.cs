/*
 * Service over bot users: it gets the user list asynchronously, also offers a cached collection
 * with a separate refresh and cache clear, and registers, updates, deletes or looks up a single
 * user by email; write calls return a BotResponseBase.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Config;
using Gardalor.MessengerBotIntegration.Responses;

public interface IBotUserService : IService
{
    Task<BotServiceResponse<ICollection<BotUser>>> GetBotUsersAsync();
    ICollection<BotUser> GetCachedBotUsers();
    Task<BotResponseBase> RefreshUsersAsync();
    Task<BotServiceResponse<BotUser>> GetBotUserAsync(string email);
    Task<BotResponseBase> RegisterUserAsync(BotUser botUser);
    Task<BotResponseBase> UpdateUserAsync(BotUser botUser);
    Task<BotResponseBase> DeleteUserAsync(BotUser botUser);
    void ClearCache();
}
