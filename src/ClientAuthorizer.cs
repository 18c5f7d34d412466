using System;
using Gardalor;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util.TaskUtility;

/// <summary>
/// Проверка подлинности и прав доступа пользователей
/// </summary>
public class ClientAuthorizer : IService, IAuthenticator, IAuthorizator
{
    private readonly ICommonConfigReader _commonConfigReader;

    private readonly IClientLimitService _clientConnectionsLimiter;

    private readonly IRemoteClientManager _singleServerConnectedClientsInfoStorage;

    private readonly object syncAuth = new object();

    #region ctors

    /// <summary>
    /// Ctor
    /// </summary>
    /// <param name="commonConfigReader">ICommonConfigReader</param>
    public ClientAuthorizer(
        ICommonConfigReader commonConfigReader, 
        IClientLimitService clientConnectionsLimiter, 
        IRemoteClientManager singleServerConnectedClientsInfoStorage)
    {
        this._commonConfigReader = commonConfigReader;

        _clientConnectionsLimiter = clientConnectionsLimiter;
        _singleServerConnectedClientsInfoStorage = singleServerConnectedClientsInfoStorage;
    }

    private CommonConfig Config
    {
        get
        {
            return this._commonConfigReader.GetCommonConfig();
        }
    }
    #endregion

    #region methods
    /// <summary>
    /// A user is authenticated when the config holds a user for these credentials (as
    /// CommonConfigAuthorizator, the other version of this class, does).
    /// </summary>
    public bool AuthenticateUser(AuthInfo authInfo)
    {
        return this.TryGetAuthenticatedUser(authInfo) != null;
    }

    /// <summary>
    /// Метод проверяет является данный пользователь супер
    /// пользователем или нет.
    /// </summary>
    /// <param name="authInfo">
    /// AuthInfo.
    /// </param>
    /// <returns>
    /// Результат опеарции, true если данный
    /// пользователь супер пользователь.
    /// </returns>
    public bool AuthenticateSuperUser(AuthInfo authInfo)
    {
        // Plain string comparison with the configured super user credentials.
        var config = this.Config;
        return authInfo.UserName == config.SuperUser && authInfo.Password == config.SuperPass;
    }


    /// <summary>
    /// Заблокирован ли пользователь
    /// </summary>
    /// <param name="authInfo">
    /// authInfo.
    /// </param>
    /// <returns>
    /// true - пользователь заблокирован
    /// </returns>
    public bool IsUserBlocked(AuthInfo authInfo)
    {
        if (authInfo == null)
        {
            throw new ArgumentNullException("authInfo");
        }

        // The super user is never treated as blocked, even if a same-named user is blocked in the
        // config.
        if (this.AuthenticateSuperUser(authInfo))
        {
            return false;
        }

        var user = this.Config.GetAuthorizedUser(authInfo);
        return user != null && user.IsBlocked;
    }

    /// <summary>
    /// Метод возвращает авторизованного пользователя.
    /// </summary>
    /// <param name="authInfo">
    /// AuthInfo.
    /// </param>
    /// <returns>
    /// User.
    /// </returns>
    public User TryGetAuthenticatedUser(AuthInfo authInfo)
    {
        return this.Config.GetAuthorizedUser(authInfo);
    }

    /// <summary>
    /// Метод возвращает пользователя из конфига.
    /// </summary>
    /// <param name="authInfo">
    /// AuthInfo.
    /// </param>
    /// <returns>
    /// User.
    /// </returns>
    public User FindUserInConfig(AuthInfo authInfo)
    {
        return this.Config.FindUserByAuthInfo(authInfo);
    }

    /// <summary>
    /// Метод возвращает информацию о статусе авторизации.
    /// </summary>
    /// <param name="authInfo">
    /// AuthInfo.
    /// </param>
    /// <param name="clientData">
    /// ClientConnectionInfo.
    /// </param>
    /// <returns>
    /// AuthorizationResult.
    /// </returns>
    public AuthorizationResult AuthorizeUser(AuthInfo authInfo, ClientConnectionInfo clientData)
    {
        var userClientId = clientData.ComputerId;

        var result = new AuthorizationResult { User = null };
        var user = this.TryGetAuthenticatedUser(authInfo);
        result.User = user;
        if (user == null)
        {
            // Active Directory logins with no matching user fail without trying the super user
            // check.
            if (authInfo.UserType == UserType.ActiveDirectoryWithEncryptedPassword)
            {
                result.Status = AuthStatus.AdAuthorizationFailed;
                return result;
            }

            var isAuthenticated = this.AuthenticateSuperUser(authInfo);
            // A super user has no config entry, so User stays null even on success.
            result.Status = isAuthenticated ? AuthStatus.Success : AuthStatus.AuthorizationFailed;
            return result;
        }

        result.Status = user.IsBlocked ? AuthStatus.UserBlocked : AuthStatus.Success;
        if (result.Status != AuthStatus.Success)
        {
            return result;
        }

        bool isLimitReached;
        // The limit check and the registration of the connection run under one lock so two
        // concurrent logins cannot both pass a limit that has room for only one.
        lock (this.syncAuth)
        {
            isLimitReached = TaskLauncher.RunTaskSynchronously(async () =>
            {
                return await this._clientConnectionsLimiter.IsClientConnectionsLimitReachedAsync(user, userClientId);
            });

            if (!isLimitReached)
            {
                // Clients without a computer id are allowed but not recorded, so they are not
                // counted against later limits.
                if (userClientId != Guid.Empty)
                {
                    this._singleServerConnectedClientsInfoStorage.AddOrUpdateClientConnection(clientData, user);
                }
            }
        }

        // Limit status is set after leaving the lock; User stays filled in.
        if (isLimitReached)
        {
            result.Status = AuthStatus.LimitConnectionsIsReached;
        }

        return result;
    }

    /// <summary>
    /// Метод определяет разрешены ли настройки для этого AuthInfo.
    /// </summary>
    /// <param name="authInfo">
    /// AuthInfo.
    /// </param>
    /// <returns>
    /// Результат, true если можно настраивать.
    /// </returns>
    public bool CanConfigure(AuthInfo authInfo)
    {
        var user = this.Config.FindUserByAuthInfo(authInfo);
        if (user == null)
        {
            return false;
        }

        // Rights come from the user's group, not the user.
        return user.Group.CanConfigure;
    }
    #endregion

    #region rt/archive access
    public bool IsGrantedRtForUser(AuthInfo authInfo, Guid channelId)
    {
        var user = this.Config.FindUserByAuthInfo(authInfo);
        if (user == null)
        {
            return false;
        }

        return this.IsGrantedRtForUser(user, channelId);
    }

    public bool IsGrantedRtForUser(User user, Guid channelId)
    {
        return this.IsGrantedRtForGroup(user.Group, channelId);
    }

    public bool IsGrantedArchiveForUser(AuthInfo authInfo, Guid channelId)
    {
        var user = this.Config.FindUserByAuthInfo(authInfo);
        if (user == null)
        {
            return false;
        }

        return this.IsGrantedArchiveForUser(user, channelId);
    }

    public bool IsGrantedArchiveForUser(User user, Guid channelId)
    {
        return this.IsGrantedArchiveForGroup(user.Group, channelId);
    }
    #endregion

    #region rt/archive group access control by config

    public bool IsGrantedRtForGroup(UserGroup userGroup, Guid channelId)
    {
        // The system event channel is open to every group, bypassing the config.
        if (channelId == CoreEvent.SystemEventId)
        {
            return true;
        }

        return this.Config.IsGrantedRtForGroup(userGroup, channelId);
    }

    public bool IsGrantedArchiveForGroup(UserGroup userGroup, Guid channelId)
    {
        if (channelId == CoreEvent.SystemEventId)
        {
            return true;
        }

        return this.Config.IsGrantedArchiveForGroup(userGroup, channelId);
    }
    #endregion
}
