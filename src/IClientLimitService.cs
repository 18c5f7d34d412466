/*
 * Service that asynchronously answers whether the client connections limit is reached for a user
 * and client id.
 */
using System;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Config;

public interface IClientLimitService : IService
{
    Task<bool> IsClientConnectionsLimitReachedAsync(User user, Guid clientId);
}
