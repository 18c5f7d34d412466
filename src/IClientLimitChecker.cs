using System;
using Gardalor;

/// <summary>
/// Asynchronously checks whether a user has used up the allowed client connections for the given
/// client id.
/// </summary>
public interface IClientLimitChecker : IService
{
    System.Threading.Tasks.Task<bool> IsClientConnectionsLimitReachedAsync(Gardalor.Config.User user, Guid clientId);
}
