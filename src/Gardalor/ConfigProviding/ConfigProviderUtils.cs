/*
 * Static helpers for config-provider code that talks to servers. Two checks ask a server address
 * for its ServerInfo and compare ServerId values. A translator turns any caught failure into a
 * ConfigProviderException subtype that carries a localized message. A polling loop watches a
 * server for a time-limited window after an unbind. All server calls go through
 * ServerConnection.SendRequest, and the two checks treat a null reply as an unreachable server.
 * The polling loop writes to the shared static loggers declared at the end, and other multi-server
 * code can use them too.
 */
using Gardalor.ClientServer;
using Gardalor.ClientServer.ClientLib;
using Gardalor.Config;
using Gardalor.ConfigProviding.Requests;
using System;
using System.Threading;
using Localization;
using ScheduleException = Gardalor.ClientServer.ServerSessionScheduleExcessException;

namespace Gardalor.ConfigProviding
{
    /// <summary>
    /// Holds only static members, so there is no per-instance state to set up before calling any
    /// helper.
    /// </summary>
    public class ConfigProviderUtils
    {
        /// <summary>
        /// Throws unless both addresses answer with the same ServerId. For example, two URLs of one
        /// machine pass, while URLs of two different servers raise IpDontMatch. The second address
        /// is queried only once the first has answered, and a null reply from either raises
        /// CantFindServer formatted with the failing address.
        /// </summary>
        public static void CheckServersAreEqual(ServerUrls serverUrls1, ServerUrls serverUrls2)
        {
            var serverInfo1 = (ServerInfo)ServerConnection.SendRequest(new ServerInfoRequest(serverUrls1));
            if (serverInfo1 == null)
            {
                throw new ConfigProviderException(string.Format(Strings.Configurator.ConfigStorage.CantFindServer, serverUrls1));
            }
            var serverInfo2 = (ServerInfo)ServerConnection.SendRequest(new ServerInfoRequest(serverUrls2));
            if (serverInfo2 == null)
            {
                throw new ConfigProviderException(string.Format(Strings.Configurator.ConfigStorage.CantFindServer, serverUrls2));
            }
            if (serverInfo2.ServerId != serverInfo1.ServerId)
            {
                throw new ConfigProviderException(Strings.Configurator.ConfigStorage.IpDontMatch);
            }
        }

        /// <summary>
        /// Single-address variant. It passes only when the server answering at serverUrls reports
        /// exactly the expected serverId. A null reply raises CantFindServer, and any other id
        /// raises IpDontMatch.
        /// </summary>
        public static void CheckServerIdOnAddress(ServerUrls serverUrls, Guid serverId)
        {
            var serverInfo = (ServerInfo)ServerConnection.SendRequest(new ServerInfoRequest(serverUrls));
            if (serverInfo == null)
            {
                throw new ConfigProviderException(string.Format(Strings.Configurator.ConfigStorage.CantFindServer, serverUrls));
            }
            if (serverInfo.ServerId != serverId)
            {
                throw new ConfigProviderException(Strings.Configurator.ConfigStorage.IpDontMatch);
            }
        }

        /// <summary>
        /// Never returns normally, because every path ends in a throw, so a caller never continues
        /// past it. The incoming exception is logged with defaultMessage only when
        /// logOriginalException is true; none of the exceptions thrown here wrap it as an inner
        /// exception. The type checks run in a fixed order and the first match wins, so moving a
        /// block changes which message the user sees when several types are reported for one
        /// failure.
        /// </summary>
        public static void FindAndLogExceptionAndThrow(Exception ex, string defaultMessage, bool isLessVersionConfigApiEnabled = true, bool logOriginalException = true, bool enableProductVersionCheck = true)
        {
            if (logOriginalException)
            {
                LogHost.LogException(ex, defaultMessage);
            }

            // The product-type comparison is requested before the flag is consulted. When
            // enableProductVersionCheck is true, a product-type mismatch outranks every mapping
            // below and surfaces the comparer's Warning text instead.
            UpdateCheckResult productVersionCheckResult =
                ProductContext.ProductTypeComparer.CreateApiRequest(
                    ProductContext.ProductTypeInfo,
                    ServerConnection.ServiceEndpoint,
                    ServerConnection.ApplicationName,
                    ServerConnection.ApplicationName,
                    string.Empty);

            if (enableProductVersionCheck && !productVersionCheckResult.IsSameProductType)
            {
                throw new ConfigProviderProductTypeException(productVersionCheckResult.Warning);
            }
            // From here on, each known storage or server failure type is replaced by a
            // ConfigProvider-level exception with a localized message. For example, when
            // HasExceptionOfType reports a ServerLicenseException in ex, the caller receives
            // ConfigProviderLicenceException with MsgIncorrectLicense.
            if (ExceptionExtensions.HasExceptionOfType(ex, typeof(ConfigStorageCorruptedException)))
            {
                throw new ConfigProviderStorageCorruptedException(Strings.Common.MsgIncorrectLicense);
            }
            if (ExceptionExtensions.HasExceptionOfType(ex, typeof(ConfigStorageDemoSaveException)))
            {
                throw new ConfigProviderDemoSaveException(Strings.ConfigStorage.Errors.ErrorDemoChangedUsers);
            }
            if (ExceptionExtensions.HasExceptionOfType(ex, typeof(ConfigStorageConfigurationSaveException)))
            {
                throw new ConfigProviderSaveConfigurationException(Strings.ConfigStorage.Errors.ConfigurationSyncronizationError);
            }
            if (ExceptionExtensions.HasExceptionOfType(ex, typeof(ConfigStorageDemoSaveException)))
            {
                throw new ConfigProviderSaveConfigurationException(Strings.ConfigStorage.Errors.ErrorDemoChangedUsers);
            }
            if (ExceptionExtensions.HasExceptionOfType(ex, typeof(ServerLicenseException)))
            {
                throw new ConfigProviderLicenceException(Strings.Common.MsgIncorrectLicense);
            }
            // A not-configured server yields one of two messages. With the default
            // isLessVersionConfigApiEnabled = true the user sees MsgNotConfigured, and with false
            // the VersionsWrongConf text is shown instead.
            if (ExceptionExtensions.HasExceptionOfType(ex, typeof(ServerNotConfiguredException)))
            {
                if (!isLessVersionConfigApiEnabled)
                {
                    throw new ConfigProviderException(Strings.Configurator.ConfigStorage.VersionsWrongConf);
                }

                throw new ConfigProviderException(Strings.Common.MsgNotConfigured);
            }
            if (ExceptionExtensions.HasExceptionOfType(ex, typeof(ServerIncorrectConfigException)))
            {
                throw new ConfigProviderIncorrectConfigException(Strings.Common.MsgIncorrectConfig);
            }
            if (ExceptionExtensions.HasExceptionOfType(ex, typeof(ServerHttpConnectionsDeniedException)))
            {
                throw new ConfigProviderHttpDeniedServConnException(Strings.Common.MsgHttpConnectionsDeny);
            }
            if (ExceptionExtensions.HasExceptionOfType(ex, typeof(ServerConnectionsLimitReachedException)))
            {
                throw new ConfigProviderConnectionsLimitReachedException(Strings.ConfigStorage.Errors.UserLimitExceeded);
            }
            if (ExceptionExtensions.HasExceptionOfType(ex, typeof(ConfigStorageNoRigthsToConfigureException)))
            {
                throw new ConfigProviderNoRigthsToConfigureException(Localization.Strings.Configurator.ConfiguratorMain.UserHasNoRights);
            }
            // Three authentication failure types collapse into one ConfigProviderAuthException. An
            // incoming ConfigProviderAuthException is rethrown as a new instance with the standard
            // wrong-authentication message, so its own message is replaced.
            if (ExceptionExtensions.HasExceptionOfType(ex, typeof(ConfigStorageAuthException))
                || ExceptionExtensions.HasExceptionOfType(ex, typeof(ConfigProviderAuthException))
                || ExceptionExtensions.HasExceptionOfType(ex, typeof(ServerNotAuthentificatedException)))
            {
                throw new ConfigProviderAuthException(Strings.Common.MsgWrongAuthentificate);
            }
            if (ExceptionExtensions.HasExceptionOfType(ex, typeof(ServerAccessDeniedException)))
            {
                throw new ConfigProviderException(Strings.Common.MsgNotAuthorizated);
            }
            if (ExceptionExtensions.HasExceptionOfType(ex, typeof(CommonConfigException)))
            {
                throw new ConfigProviderException(Strings.ConfigStorage.Errors.CommonConfigException);
            }
            if (ExceptionExtensions.HasExceptionOfType(ex, typeof(ServerArchiveFilesCorrupted)))
            {
                throw new ConfigProviderException(Strings.Common.MsgArchiveFilesCorrupted);
            }
            // ScheduleException is the alias declared in the usings for
            // ServerSessionScheduleExcessException, and both session-limit kinds share one
            // message.
            if (ExceptionExtensions.HasExceptionOfType(ex, typeof(ServerSessionLimitExcessException))
            || ExceptionExtensions.HasExceptionOfType(ex, typeof(ScheduleException)))
            {
                throw new ConfigProviderException(Strings.ConfigStorage.Errors.ServerSessionLimitExcessException);
            }
            if (ExceptionExtensions.HasExceptionOfType(ex, typeof(HttpDeniedServerConnectionException)))
            {
                throw new ConfigProviderHttpDeniedServConnException(Strings.Common.MsgHttpConnectionsDeny);
            }
            if (ExceptionExtensions.HasExceptionOfType(ex, typeof(SslServerConnectionException)))
            {
                throw new ConfigProviderSslServConnException(Strings.Common.MsgServerUnavailable);
            }
            // Both peer checks come before ServerConnectionException. When HasExceptionOfType
            // reports a peer failure and a generic connection failure for the same ex, the
            // peer-specific message is used.
            if (ExceptionExtensions.HasExceptionOfType(ex, typeof(PeerConnectionException)))
            {
                throw new ConfigProviderServConnException(Strings.ClientLib.PeerToPeerError);
            }
            if (ExceptionExtensions.HasExceptionOfType(ex, typeof(PeerException)))
            {
                throw new ConfigProviderServConnException(Strings.ClientLib.CloudConnectionError);
            }
            if (ExceptionExtensions.HasExceptionOfType(ex, typeof(ServerConnectionException)))
            {
                throw new ConfigProviderServConnException(Strings.Common.MsgServerUnavailable);
            }
            if (ExceptionExtensions.HasExceptionOfType(ex, typeof(ServerRequestErrorException)))
            {
                throw new ConfigProviderException(Strings.ConfigStorage.Errors.ServerRequestErrorException);
            }
            if (ExceptionExtensions.HasExceptionOfType(ex, typeof(ServerUserBlockedException)))
            {
                throw new ConfigProviderUserBlockedException(Strings.ConfigStorage.Errors.UserBlocked);
            }
            if (ExceptionExtensions.HasExceptionOfType(ex, typeof(ConfigStorageServerAlreadyExistsException)))
            {
                throw new ConfigProviderAlrExistException(Strings.ConfigStorage.Errors.InsufficientRightsForAddingServer);
            }
            // Fallback when no known type was found: the caller-supplied defaultMessage becomes
            // the message of a plain ConfigProviderException.
            throw new ConfigProviderException(defaultMessage);
        }

        /// <summary>
        /// Blocks the calling thread while it polls the server at requestSender.ServerUrls every
        /// two seconds inside a four-minute window, and throws FailUnbind if the loop ends without
        /// setting wasDetached. Each pass asks for ServerInfo, then compares the returned ServerId
        /// with requestSender.GetStorageId() before asking for the attachment status. A
        /// ConfigProviderException from any step is logged and polling continues, while any other
        /// exception type leaves the method at once.
        /// </summary>
        public static void CheckServerWasDetachedFromSystem(ConfigProviderRequestSender requestSender)
        {
            UnbindActionLogger.LogInfo($"CheckServerWasDetachedFromSystem START, \nserver: {requestSender.ServerUrls}");

            var wasDetached = false;

            // The four-minute window is measured from this timestamp, which can be moved forward
            // further down, so the total wait is not fixed.
            var timeCycleBegining = DateTime.UtcNow;
            while ((DateTime.UtcNow - timeCycleBegining).TotalMinutes < 4.0)
            {
                try
                {
                    var serverInfo = (ServerInfo)ServerConnection.SendRequest(new ServerInfoRequest(requestSender.ServerUrls));

                    if (serverInfo != null)
                    {
                        var serverId = requestSender.GetStorageId();
                        UnbindActionLogger.LogInfo($"CheckServerWasDetachedFromSystem:, storageId: {serverId}, serverId: {serverInfo.ServerId}");
                        // When the storage id matches the answering server, only the attachment
                        // status decides whether to stop. Otherwise the loop asks whether the
                        // server is busy applying a single-server configuration.
                        if (serverId == serverInfo.ServerId)
                        {
                            var serverAttachmentStatus = requestSender.ReceiveServerAttachmentStatus(serverInfo.ServerId);

                            UnbindActionLogger.LogInfo($"CheckServerWasDetachedFromSystem: serverAttachmentStatus = {serverAttachmentStatus}");
                            if (serverAttachmentStatus == ServerAttachmentStatus.Attached)
                            {
                                UnbindActionLogger.LogInfo("CheckServerWasDetachedFromSystem: SUCCESS");
                                wasDetached = true;
                                break;
                            }

                            // Any other status: wait two seconds and poll again, skipping the
                            // availability query below.
                            Thread.Sleep(2000);
                            continue;
                        }

                        var inactiveSingleServerInfo = (ServerIsAvailableInfo)ServerConnection.SendRequest(new ServerIsAvailableRequest(requestSender.ServerUrls));
                        UnbindActionLogger.LogInfo("CheckServerWasDetachedFromSystem: " +
                            $"\nServerIsAvailableInfo:  == null : {inactiveSingleServerInfo == null}, " +
                            $"IsApplyingSingleServerConfig : {inactiveSingleServerInfo?.IsApplyingSingleServerConfig ?? false}");
                        // While the server reports IsApplyingSingleServerConfig, the window
                        // restarts on every pass. For example, a server that applies config for
                        // ten minutes keeps the loop alive for those ten minutes plus up to four
                        // more. A null reply or false leaves the window running.
                        if (inactiveSingleServerInfo?.IsApplyingSingleServerConfig == true)
                        {
                            timeCycleBegining = DateTime.UtcNow;
                        }
                    }

                    // Also reached when serverInfo is null, so an unreachable server costs one
                    // more two-second wait inside the current window.
                    Thread.Sleep(2000);
                    continue;
                }
                catch (ConfigProviderException error)
                {
                    LogHost.LogException(error, $"Failed to check if the server was unsaveted: {requestSender.ServerUrls}");
                }

                // Reached only after a caught ConfigProviderException. The pause keeps failed
                // requests from being retried in a tight loop.
                Thread.Sleep(2000);
            }

            // wasDetached is set only just before the break, so an elapsed window ends here with
            // the localized FailUnbind error.
            if (!wasDetached)
            {
                throw new ConfigProviderException(Localization.Strings.Configurator.ConfigStorage.FailUnbind);
            }
        }

        /// <summary>
        /// Named loggers are created once during type initialization through LogHost.GetLogger2,
        /// each with its own name. UnbindActionLogger is the one the polling loop writes to.
        /// </summary>
        public static readonly IMcLogger MergeActionLogger = LogHost.GetLogger2("MultiServerActions_mergeSystems");
        public static readonly IMcLogger UnbindActionLogger = LogHost.GetLogger2("MultiServerActions_unbind");
        public static readonly IMcLogger MakeMainActionLogger = LogHost.GetLogger2("MultiServerActions_makeMain");

        /// <summary>
        /// General logger under the bare MultiServerActions name, without an action suffix.
        /// </summary>
        public static readonly IMcLogger ActionLogger = LogHost.GetLogger2("MultiServerActions");
    }
}
