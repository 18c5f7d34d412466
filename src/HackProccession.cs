/*
 * Supplies two service implementations. SecurityService is an overridable base whose flags are all
 * false, whose priority is 0 and whose text formatting returns a localized "not supported"
 * message; only workplace configuration follows the current user's group. LegacyAuthService picks
 * a user authorizer from the login's user type. It also answers channel, server, super-user,
 * licence-edition, log-size and config queries from ClientFacade.Config, DebugParams and helper
 * classes.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Config;

public class SecurityService : IService, ITextService
{
    public virtual bool IsReadOnly
    {
        get
        {
            return false;
        }
    }

    public virtual bool IsSecured
    {
        get
        {
            return false;
        }
    }

    public virtual bool HasExtendedRights
    {
        get
        {
            return false;
        }
    }

    public virtual bool IsTrialMode
    {
        get
        {
            return false;
        }
    }

    public virtual bool AllowsRemoteAccess
    {
        get => false;
    }

    /// <summary>
    /// Reads the session's current user and group directly, so it needs a signed-in user.
    /// </summary>
    public virtual bool CanConfigureWorkplace
    {
        get
        {
            return SessionManager.CurrentUser.Group.CanConfigureWorkplace;
        }
    }

    /// <summary>
    /// Ignores both arguments and always returns the same localized string.
    /// </summary>
    public virtual string FormatText(string str, string algorithmname)
    {
        return Localization.Strings.GUI.PasswordEditor.NotSupported;
    }

    public virtual bool IsMaintenanceMode
    {
        get
        {
            return false;
        }
    }

    public virtual int Priority
    {
        get
        {
            return 0;
        }
    }
}

[System.Obsolete("Ни в коем случае сюда ничего не добавлять! Жесточайший костыль!")]
public class LegacyAuthService : IService, IServerAuthorization
{
    public string NormalizeName(string name)
    {
        return name;
    }

    public Gardalor.Config.User GetAuthorizedUser(AuthInfo authInfo, IEnumerable<User> users)
    {
        // An input that is already an IList is used as is. Any other sequence is copied into a
        // list once.
        var usersList = users as IList<Gardalor.Config.User> ?? new List<Gardalor.Config.User>(users);

        IUserAuthorizer securityService;
        // Internal users get a UserAuthorizer. The three Active Directory kinds share a cached
        // directory authorizer with a five-minute wait. Any other kind returns null without trying
        // to authorize.
        switch (authInfo.UserType)
        {
            case UserType.Internal:
                securityService = new UserAuthorizer();
                break;

            case UserType.ActiveDirectory:
#pragma warning disable 612
            case UserType.ActiveDirectoryWithEncodedPassword:
            case UserType.ActiveDirectoryWithEncryptedPassword:
#pragma warning restore 612
                {
                    var activeDirectory = new ActiveDirectoryContext();

                    const int maxTimeWaitForAdInMs = 5 * 60 * 1000; // 5 min
                    // Dereferences ClientFacade.Config, so this branch needs a loaded config.
                    securityService = new DbbCachAdSecurityService(activeDirectory, maxTimeWaitForAdInMs,
                        ClientFacade.Config.TimeStamp.Ticks);
                }
                break;
            default:
                return null;
        }

        return securityService.GetAuthorizedUser(authInfo, usersList);
    }

    public SecChannel GetChannel(Guid channelId)
    {
        return ClientFacade.Config.ChannelsConfig.GetChannel(channelId);
    }

    public SecServer ServerForChannelResolver(Guid channelId)
    {
        return WebUtilities.ChannelServerResolver(channelId);
    }

    public User SuperUser
    {
        get
        {
            // Builds a new User on every read from the current config's super-user name and
            // password hash.
            return new User() { Name = ClientFacade.Config.SuperUser, PassHash = ClientFacade.Config.SuperPass };
        }
    }

    public User SuperUserFromConfig(CommonConfig config)
    {
        return new User() { Name = config.SuperUser, PassHash = config.SuperPass };
    }

    public bool SystemEditionAndLicenceCorrespondToEachOther(LicParams licenseParameters)
    {
        var systemEdition = LicenseCheckHelper.DetermineSystemEdition(licenseParameters);
        // Only the two VSAAS editions are refused, and every other edition passes.
        bool canRun = systemEdition != SystemEditions.VSAASINTEL && systemEdition != SystemEditions.VSAASSTD;
        return canRun;
    }

    public RollingLogSettings GetRollingLogSettings()
    {
        int maxLogSize = DebugParams.Instance.DebugLoggerParams.MaxLogSize;

        // The server and base-product executables get a log size of at least 500. For example, 200
        // is raised to 500, while 800 stays 800.
        if (ProductNames.ServerName == AppEnvironment.ExecutableName || ProductNames.ProductBaseName == AppEnvironment.ExecutableName)
        {
            maxLogSize = Math.Max(maxLogSize, 500);
        }
        int maxFileSize = DebugParams.Instance.DebugLoggerParams.MaxFileSize;
        int balks = DebugParams.Instance.DebugLoggerParams.MaxSizeRollBackups;
        return new RollingLogSettings(maxLogSize, maxFileSize, balks);
    }

    /// <summary>
    /// Both arguments are ignored, and every caller gets the same loaded client config.
    /// </summary>
    public Gardalor.Config.CommonConfig GetClientCommonConfig(AuthInfo user, int networkId)
    {
        return ClientFacade.Config;
    }

    public int Priority
    {
        get
        {
            return 0;
        }
    }
}
