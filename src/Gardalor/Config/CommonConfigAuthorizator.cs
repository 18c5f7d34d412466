/*
 * Answers login and permission questions against the common configuration, fetching it afresh
 * through the Config property on every check, and per-channel rights through the channels reader.
 * Methods taking AuthInfo resolve a user first, return false when none is found, then defer to the
 * user's group. A second, static class works out the server edition once from the operating system
 * and the NVR marker file, and maps editions to description strings and feature switches.
 */
using System;
using System.IO;
using Gardalor.ActiveDirectory;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Config
{
    public class CommonConfigAuthorizator : IService, IAuthenticator, IAuthorizator
    {
        readonly ICommonConfigReader _commonConfigReader;
        readonly IChannelsConfigReader _channelsConfigReader;
        /// <summary>
        /// Consulted only in IsUserBlocked, where disabled user blocking makes every user count as
        /// unblocked.
        /// </summary>
        readonly ILicenseFeatureFlags _disabledFeaturesInfo;

        public CommonConfigAuthorizator(ICommonConfigReader commonConfigReader,
            IChannelsConfigReader channelsConfigReader,
            ILicenseFeatureFlags disabledFeaturesInfo)
        {
            _commonConfigReader = commonConfigReader;
            _channelsConfigReader = channelsConfigReader;
            _disabledFeaturesInfo = disabledFeaturesInfo;
        }

        #region IAuthenticator Members

        /// <summary>
        /// True whenever the config's GetAuthorizedUser returns a user for these credentials.
        /// </summary>
        public bool AuthenticateUser(AuthInfo authInfo)
        {
            var user = TryGetAuthenticatedUser(authInfo);
            return user != null;
        }

        /// <summary>
        /// Plain case-sensitive string comparison of name and password against the configured super
        /// user; a null authInfo throws NullReferenceException.
        /// </summary>
        public bool AuthenticateSuperUser(AuthInfo authInfo)
        {
            // The config is fetched once, so both fields come from the same returned object.
            var commonConfig = Config;
            return authInfo.UserName == commonConfig.SuperUser && authInfo.Password == commonConfig.SuperPass;
        }

        public User TryGetAuthenticatedUser(AuthInfo authInfo)
        {
            return Config.GetAuthorizedUser(authInfo);
        }

        /// <summary>
        /// Uses FindUserByAuthInfo, unlike TryGetAuthenticatedUser. The permission checks below go
        /// through this lookup, while AuthenticateUser and IsUserBlocked use GetAuthorizedUser.
        /// </summary>
        public User FindUserInConfig(AuthInfo authInfo)
        {
            return Config.FindUserByAuthInfo(authInfo);
        }

        #endregion

        #region IAuthorizator Members

        /// <summary>
        /// Unknown credentials give false; otherwise the user's group decides.
        /// </summary>
        public bool CanConfigure(AuthInfo authInfo)
        {
            var user = FindUserInConfig(authInfo);

            if (user == null)
                return false;

            return user.Group.CanConfigure;
        }

        public bool IsGrantedRtForUser(AuthInfo authInfo, Guid channelId)
        {
            var user = FindUserInConfig(authInfo);

            if (user == null)
                return false;

            return IsGrantedRtForUser(user, channelId);
        }

        /// <summary>
        /// Takes an already resolved user; a null user throws when its Group is read.
        /// </summary>
        public bool IsGrantedRtForUser(User user, Guid channelId)
        {
            return IsGrantedRtForGroup(user.Group, channelId);
        }

        public bool IsGrantedArchiveForUser(AuthInfo authInfo, Guid channelId)
        {
            var user = FindUserInConfig(authInfo);

            if (user == null)
                return false;

            return IsGrantedArchiveForUser(user, channelId);
        }

        public bool IsGrantedArchiveForUser(User user, Guid channelId)
        {
            return IsGrantedArchiveForGroup(user.Group, channelId);
        }

        /// <summary>
        /// The system event id is always granted, and a channel missing from the channel config is
        /// denied. Otherwise access holds unless the bindings forbid real-time viewing for this
        /// group.
        /// </summary>
        public bool IsGrantedRtForGroup(UserGroup userGroup, Guid channelId)
        {
            if (channelId == CoreEvent.SystemEventId)
                return true;

            var channel = _channelsConfigReader.FindChannelConfig(channelId);
            if (channel == null || channel.Bindings.IsRealTimeForbidden(userGroup))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same order as IsGrantedRtForGroup, checking the archive prohibition instead.
        /// </summary>
        public bool IsGrantedArchiveForGroup(UserGroup userGroup, Guid channelId)
        {
            if (channelId == CoreEvent.SystemEventId)
                return true;

            var channel = _channelsConfigReader.FindChannelConfig(channelId);
            if (channel == null || channel.Bindings.IsArchiveForbidden(userGroup))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Order matters: null throws, disabled blocking returns false before any lookup, the super
        /// user is never blocked, and credentials with no authorized user count as not blocked.
        /// </summary>
        public bool IsUserBlocked(AuthInfo authInfo)
        {
            if (authInfo == null) throw new ArgumentNullException(nameof(authInfo));

            if (_disabledFeaturesInfo.IsUserBlockingDisabled)
                return false;

            if (AuthenticateSuperUser(authInfo))
                return false;

            var user = Config.GetAuthorizedUser(authInfo);

            return user != null && user.IsBlocked;
        }

        #endregion IAuthorizator Members

        /// <summary>
        /// Each access calls GetCommonConfig again, so checks reflect whatever the reader returns
        /// at that moment.
        /// </summary>
        private CommonConfig Config => _commonConfigReader.GetCommonConfig();
    }

    public static class MelneDorEditionCapabilities
    {
        private static bool isSetMelneDorEdition;
        private static MelneDorEditions melnedorEditions = MelneDorEditions.Windows;

        /// <summary>
        /// Evaluated only during the first GetCurrentServerEdition call.
        /// </summary>
        private static bool IsNvr => File.Exists(AppFileNames.NvrFilePath);

        /// <summary>
        /// The first call decides the edition and caches it. Later calls return the cached value
        /// even if the NVR file appears or disappears.
        /// </summary>
        public static MelneDorEditions GetCurrentServerEdition()
        {
            if (!isSetMelneDorEdition)
            {
                if (OperatingSystemExtensions.IsWindows(Environment.OSVersion))
                {
                    melnedorEditions = IsNvr ? MelneDorEditions.WindowsNvr : MelneDorEditions.Windows;
                }
                else
                {
                    melnedorEditions = IsNvr ? MelneDorEditions.LinuxNvr : MelneDorEditions.Linux;
                }

                isSetMelneDorEdition = true;
            }

            return melnedorEditions;
        }

        /// <summary>
        /// Any edition not listed, Windows included, is described as "Windows".
        /// </summary>
        public static string GetEditionDescription(MelneDorEditions edition)
        {
            if (edition == MelneDorEditions.WindowsNvr)
                return "Windows NVR";

            if (edition == MelneDorEditions.Linux)
                return "Linux";

            if (edition == MelneDorEditions.LinuxNvr)
                return "Linux NVR";

            return "Windows";
        }

        /// <summary>
        /// Inverse of GetEditionDescription with exact, case-sensitive matching: "Linux NVR" gives
        /// LinuxNvr, while "linux" throws ArgumentOutOfRangeException.
        /// </summary>
        public static MelneDorEditions GetEditionByDescriptionString(string editionDescription)
        {
            if (editionDescription == "Windows NVR")
                return MelneDorEditions.WindowsNvr;

            if (editionDescription == "Windows")
                return MelneDorEditions.Windows;

            if (editionDescription == "Linux")
                return MelneDorEditions.Linux;

            if (editionDescription == "Linux NVR")
                return MelneDorEditions.LinuxNvr;

            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Only the two Windows editions support network sharing.
        /// </summary>
        public static bool IsSupportNetworkSharing(MelneDorEditions edition)
        {
            if (edition == MelneDorEditions.Windows
                || edition == MelneDorEditions.WindowsNvr)
                return true;

            return false;
        }

        /// <summary>
        /// True for every edition, as are licence installation and UPnP.
        /// </summary>
        public static bool IsSupportNetworkInterfaces(MelneDorEditions edition)
        {
            return true;
        }

        /// <summary>
        /// Only the NVR editions, as for restart, setting the time, getting logs, drive hardware
        /// info and changing the IP over UPnP.
        /// </summary>
        public static bool IsSupportUpdate(MelneDorEditions edition)
        {
            if (edition == MelneDorEditions.LinuxNvr || edition == MelneDorEditions.WindowsNvr)
                return true;

            return false;
        }

        public static bool IsSupportRestart(MelneDorEditions edition)
        {
            if (edition == MelneDorEditions.LinuxNvr || edition == MelneDorEditions.WindowsNvr)
                return true;

            return false;
        }

        public static bool IsSupportInstallLicence(MelneDorEditions edition)
        {
            return true;
        }

        public static bool IsSupportSetTime(MelneDorEditions edition)
        {
            if (edition == MelneDorEditions.LinuxNvr || edition == MelneDorEditions.WindowsNvr)
                return true;

            return false;
        }

        public static bool IsSupportGetLogs(MelneDorEditions edition)
        {
            if (edition == MelneDorEditions.LinuxNvr || edition == MelneDorEditions.WindowsNvr)
                return true;

            return false;
        }


        public static bool IsSupportDriveHadwareInfo(MelneDorEditions edition)
        {
            if (edition == MelneDorEditions.LinuxNvr || edition == MelneDorEditions.WindowsNvr)
                return true;

            return false;
        }

        public static bool IsSupportUpnp(MelneDorEditions edition)
        {
            return true;
        }

        public static bool IsSupportUpnpChangeIp(MelneDorEditions edition)
        {
            if (edition == MelneDorEditions.LinuxNvr || edition == MelneDorEditions.WindowsNvr)
                return true;

            return false;
        }

        /// <summary>
        /// The reverse of the NVR-only checks: NVR editions may not change the archive path, and
        /// the others may.
        /// </summary>
        public static bool IsSupportArchivePathChange(MelneDorEditions edition)
        {
            if (edition == MelneDorEditions.LinuxNvr || edition == MelneDorEditions.WindowsNvr)
                return false;

            return true;
        }

        /// <summary>
        /// Both Linux editions are excluded here, as they are from SSL port adjusting, additional
        /// settings and Active Directory authentication.
        /// </summary>
        public static bool IsSupportAnalyze(MelneDorEditions edition)
        {
            if (edition == MelneDorEditions.Linux || edition == MelneDorEditions.LinuxNvr)
                return false;

            return true;
        }

        public static bool IsSslPortAdjustingAvailable(MelneDorEditions edition)
        {
            if (edition == MelneDorEditions.Linux || edition == MelneDorEditions.LinuxNvr)
                return false;

            return true;
        }

        public static bool IsSupportAdditionalSettings(MelneDorEditions edition)
        {
            if (edition == MelneDorEditions.LinuxNvr || edition == MelneDorEditions.Linux)
                return false;

            return true;
        }

        public static bool IsSupportAdAuthenticate(MelneDorEditions edition)
        {
            if (edition == MelneDorEditions.LinuxNvr || edition == MelneDorEditions.Linux)
                return false;

            return true;
        }
    }
}
