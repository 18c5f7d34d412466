/*
 * Wraps each configuration-storage operation on a server in a method that builds a request object,
 * sends it through ServerConnection and turns any failure into an exception. Commands go through
 * SendCommand, which returns an Exception or null instead of throwing, so each command method
 * checks that result. Queries go through SendRequest inside try/catch, cast the returned object to
 * the expected type and treat a null result as an error. Every request is built from the shared
 * ServerUrls and AuthInfo at call time, except in GetServerId, which takes its own URLs. No method
 * changes the sender's state.
 */
using System;
using System.Collections.Generic;
using Gardalor.ClientServer;
using Gardalor.ClientServer.Videowall;
using Gardalor.Config;
using Gardalor.Config.ConfigHash;
using Gardalor.Config.ConfigHash.Requests;
using Gardalor.ConfigProviding.Requests.ConfigWriter;
using Gardalor.ConfigProviding.Requests.LocalRequests;
using CommonTools.Log;

namespace Gardalor.ConfigProviding.Requests
{
    public class ConfigProviderRequestSender
    {
        /// <summary>
        /// Public and writable. Every method reads it when it builds its request, so reassigning it
        /// sends all later requests to the new URLs.
        /// </summary>
        public ServerUrls ServerUrls;
        /// <summary>
        /// Readonly credentials attached to every request except the ServerInfoRequest in
        /// GetServerId.
        /// </summary>
        public readonly AuthInfo AuthInfo;

        /// <summary>
        /// Neither argument is checked for null here; the values are only used later, when requests
        /// are built.
        /// </summary>
        public ConfigProviderRequestSender(ServerUrls serverUrls, AuthInfo authInfo)
        {
            ServerUrls = serverUrls;
            AuthInfo = authInfo;
        }

        public void SaveServerPorts(Guid changedServerId, int changedPort, int changedSslPort)
        {
            // SendCommand reports failure by returning the exception rather than throwing, and a
            // null result is treated as success. The timeout of 120000 ms is two minutes.
            var ex = ServerConnection.SendCommand(new SaveServerPortRequest(ServerUrls, changedServerId, changedPort, changedSslPort, AuthInfo) { TimeoutMs = 120000 });
            if (ex != null)
                ConfigProviderUtils.FindAndLogExceptionAndThrow(ex, Localization.Strings.ConfigStorage.Errors.ErrorChangePort, true, true);
        }

        public void SaveServerNetworkInfo(Guid changedServerId, ServerNetworkInfo serverNetworkInfo)
        {
            var ex = ServerConnection.SendCommand(new SaveServerNetworkInfoRequest(ServerUrls, changedServerId, serverNetworkInfo, AuthInfo) { TimeoutMs = 120000 });
            if (ex != null)
                ConfigProviderUtils.FindAndLogExceptionAndThrow(ex, Localization.Strings.ConfigStorage.Errors.ErrorChangeIp, true, true);
        }

        public void DetachServer(Guid serverId)
        {
            var ex = ServerConnection.SendCommand(new DetachServerRequest(ServerUrls, serverId, AuthInfo) { TimeoutMs = 120000 });
            if (ex != null)
                ConfigProviderUtils.FindAndLogExceptionAndThrow(ex, Localization.Strings.ConfigStorage.Errors.ErrorRemoveServer, true, true);
        }

        public void SaveVideowallConfig(VideowallConfig newVideowallConfig)
        {
            // The videowall save and GetVideowallConfig use a shorter 30000 ms (30 s) timeout than
            // the server-level commands above.
            var ex = ServerConnection.SendCommand(new SaveVideowallConfigRequest(ServerUrls, AuthInfo, newVideowallConfig) { TimeoutMs = 30000 });
            if (ex != null)
                ConfigProviderUtils.FindAndLogExceptionAndThrow(ex, Localization.Strings.ConfigStorage.Errors.ErrorSaveVideowallConfig, true, true);
        }

        public void SaveConfig(CommonConfig commonConfig)
        {
            // The longest timeout in this class, 600000 ms or ten minutes, for a request that
            // carries the whole CommonConfig.
            var ex = ServerConnection.SendCommand(new SaveConfigRequest(ServerUrls, commonConfig, AuthInfo) { TimeoutMs = 600000 });
            if (ex != null)
                ConfigProviderUtils.FindAndLogExceptionAndThrow(ex, Localization.Strings.ConfigStorage.Errors.SaveConfig, true, true);
        }

        public void SavePlan(byte[] imageArray, Guid planId)
        {
            // The image goes to the server as raw bytes under planId, which is the id GetPlan and
            // GetNonExistedPlans query by.
            var ex = ServerConnection.SendCommand(new SavePlanRequest(ServerUrls, AuthInfo, planId, imageArray) { TimeoutMs = 60000 });
            if (ex != null)
                ConfigProviderUtils.FindAndLogExceptionAndThrow(ex, Localization.Strings.ConfigStorage.Errors.ErrorSavePlan, true, true);
        }
        public ServerAttachmentStatus ReceiveServerAttachmentStatus(Guid serverId)
        {
            // The null check below throws inside this try, so the catch also catches it and wraps
            // it. A null reply therefore surfaces as a ConfigStorageException whose inner
            // exception is another ConfigStorageException.
            try
            {
                // The reply is cast to Box<ServerAttachmentStatus> and its Value is returned. A
                // reply of any other type makes the cast throw, and the catch wraps that as well.
                var response = (Box<ServerAttachmentStatus>)ServerConnection.SendRequest(new ServerAttachmentStatusRequest(ServerUrls, AuthInfo, serverId) { TimeoutMs = 60000 });
                if (response == null)
                    throw new ConfigStorageException(string.Format("Error when receiving receipteisserverdachedfromstorage (Serverid = {0}) on server", serverId));

                return response.Value;
            }
            catch (Exception ex)
            {
                throw new ConfigStorageException(string.Format("Error when receiving receipteisserverdachedfromstorage (Serverid = {0}) on server (2)",
                    serverId), ex);
            }
        }
        public CommonConfigInfo GetStorageConfigInfo()
        {
            CommonConfigInfo info = null;
            try
            {
                // The cast sits inside the try, so a reply of the wrong type is handled the same
                // way as a transport error.
                info = (CommonConfigInfo)ServerConnection.SendRequest(new GetStorageCommonConfigInfoRequest(ServerUrls, AuthInfo) { TimeoutMs = 60000 });
            }
            catch (Exception ex)
            {
                ConfigProviderUtils.FindAndLogExceptionAndThrow(ex, Localization.Strings.ConfigStorage.Errors.ErrorGetConfig, false, true);
            }

            // info is still null here if the server replied null, or if the catch handler returned
            // without throwing; both cases end in ConfigProviderNullableException.
            if (info == null)
            {
                LogHost.LogError(Localization.Strings.ConfigStorage.Errors.GetConfigIsNull);
                throw new ConfigProviderNullableException(Localization.Strings.ConfigStorage.Errors.GetConfigIsNull);
            }

            return info;
        }

        public CommonConfig GetFullConfig()
        {
            CommonConfig config = null;
            try
            {
                // 240000 ms is four minutes. Like GetSingleUserConfig and GetStorageStatus, this
                // call passes a fifth argument, false, to the handler.
                config = (CommonConfig)ServerConnection.SendRequest(new GetConfigForConfigureRequest(ServerUrls, AuthInfo) { TimeoutMs = 240000 });
            }
            catch (Exception ex)
            {
                ConfigProviderUtils.FindAndLogExceptionAndThrow(ex, Localization.Strings.ConfigStorage.Errors.ErrorGetConfig, true, true, false);
            }

            // Unlike the other getters, the null case logs nothing and throws
            // ConfigProviderException rather than ConfigProviderNullableException.
            if (config == null)
                throw new ConfigProviderException(Localization.Strings.ConfigStorage.Errors.GetConfigIsNull);
            return config;
        }

        public CommonConfig GetSingleUserConfig(ClientsConfigPriority priority)
        {
            CommonConfig config = null;
            try
            {
                // priority is forwarded in the request unchanged. The timeout of 180000 ms is
                // three minutes.
                config = (CommonConfig)ServerConnection.SendRequest(new CommonConfigRequest(ServerUrls, AuthInfo, priority) { TimeoutMs = 180000 });
            }
            catch (Exception ex)
            {
                ConfigProviderUtils.FindAndLogExceptionAndThrow(ex, Localization.Strings.ConfigStorage.Errors.ErrorGetConfig, true, true, false);
            }

            if (config == null)
            {
                LogHost.LogError(Localization.Strings.ConfigStorage.Errors.GetConfigIsNull);
                throw new ConfigProviderNullableException(Localization.Strings.ConfigStorage.Errors.GetConfigIsNull);
            }
            return config;
        }
        public SingleUserConfigHash GetSingleUserConfigHash()
        {
            try
            {
                return (SingleUserConfigHash)ServerConnection.SendRequest(new GetSingleUserConfigHashRequest(ServerUrls, AuthInfo) { TimeoutMs = 120000 });
            }
            catch (Exception ex)
            {
                // There is no null check in this method, so a null reply is returned to the caller
                // as null. Failures skip FindAndLogExceptionAndThrow: they are logged and then
                // rethrown with throw;, which keeps the original exception type and stack trace.
                LogHost.LogException(ex, "Error while requesting Single user config hash from server. Perhaps the server is not updated and does not support config hashes.");
                throw;
            }
        }

        public TimedServersConnectionsInfo GetTimedServersConnectionsInfo()
        {
            TimedServersConnectionsInfo info = null;
            try
            {
                info = (TimedServersConnectionsInfo)ServerConnection.SendRequest(new GetTimedServersConnectionsInfoRequest(ServerUrls, AuthInfo) { TimeoutMs = 60000 });
            }
            catch (Exception ex)
            {
                ConfigProviderUtils.FindAndLogExceptionAndThrow(ex, Localization.Strings.ConfigStorage.Errors.ErrorGetConnectionsInfo, true, true);
            }

            if (info == null)
            {
                LogHost.LogError(Localization.Strings.ConfigStorage.Errors.GetConnectionsInfoIsNull);
                throw new ConfigProviderNullableException(Localization.Strings.ConfigStorage.Errors.GetConnectionsInfoIsNull);
            }

            return info;
        }

        public StorageStatus GetStorageStatus()
        {
            StorageStatus config = null;
            try
            {
                config = (StorageStatus)ServerConnection.SendRequest(new GetStorageStatusRequest(ServerUrls, AuthInfo) { TimeoutMs = 60000 });
            }
            catch (Exception ex)
            {
                ConfigProviderUtils.FindAndLogExceptionAndThrow(ex, Localization.Strings.ConfigStorage.Errors.ErrorGetStorageStatus, true, true, false);
            }

            if (config == null)
            {
                LogHost.LogError(Localization.Strings.ConfigStorage.Errors.StorageStatusIsNull);
                throw new ConfigProviderNullableException(Localization.Strings.ConfigStorage.Errors.StorageStatusIsNull);
            }
            return config;
        }

        public byte[] GetPlan(Guid planId)
        {
            byte[] config = null;
            try
            {
                config = (byte[])ServerConnection.SendRequest(new GetPlanRequest(ServerUrls, AuthInfo, planId) { TimeoutMs = 60000 });
            }
            catch (Exception ex)
            {
                ConfigProviderUtils.FindAndLogExceptionAndThrow(ex, Localization.Strings.ConfigStorage.Errors.ErrorGetPlan, true, true);
            }

            if (config == null)
            {
                LogHost.LogError(Localization.Strings.ConfigStorage.Errors.ErrorPlanIsNull);
                throw new ConfigProviderNullableException(Localization.Strings.ConfigStorage.Errors.ErrorPlanIsNull);
            }
            return config;
        }
        public List<Guid> GetNonExistedPlans(List<Guid> checkedPlanIds)
        {
            List<Guid> config = null;
            try
            {
                // checkedPlanIds is sent to the server as it is. An empty list in the reply is a
                // valid answer; only a null reply is an error.
                config = (List<Guid>)ServerConnection.SendRequest(new GetNonExistedPlansRequest(ServerUrls, AuthInfo, checkedPlanIds) { TimeoutMs = 60000 });
            }
            catch (Exception ex)
            {
                ConfigProviderUtils.FindAndLogExceptionAndThrow(ex, Localization.Strings.ConfigStorage.Errors.ErrorGetNonExistedPlans, true, true);
            }

            if (config == null)
            {
                LogHost.LogError(Localization.Strings.ConfigStorage.Errors.GetNonExistedPlansIsNull);
                throw new ConfigProviderNullableException(Localization.Strings.ConfigStorage.Errors.GetNonExistedPlansIsNull);
            }

            return config;
        }

        public VideowallConfig GetVideowallConfig()
        {
            VideowallConfig config = null;
            try
            {
                config = (VideowallConfig)ServerConnection.SendRequest(new GetVideowallConfigRequest(ServerUrls, AuthInfo) { TimeoutMs = 30000 });
            }
            catch (Exception ex)
            {
                ConfigProviderUtils.FindAndLogExceptionAndThrow(ex, Localization.Strings.ConfigStorage.Errors.ErrorGetVideowallConfig, true, true);
            }

            if (config == null)
            {
                LogHost.LogError(Localization.Strings.ConfigStorage.Errors.ErrorVideowallConfigIsNull);
                throw new ConfigProviderNullableException(Localization.Strings.ConfigStorage.Errors.ErrorVideowallConfigIsNull);
            }
            return config;
        }

        /// <summary>
        /// logOriginalException defaults to true and is passed as the fourth argument to the
        /// handler, where the other getters pass a constant true.
        /// </summary>
        public ServerLocation GetStorageLocation(bool logOriginalException = true)
        {
            ServerLocation location = null;
            try
            {
                location = (ServerLocation)ServerConnection.SendRequest(new GetStorageLocationRequest(ServerUrls, AuthInfo) { TimeoutMs = 60000 });
            }
            catch (Exception ex)
            {
                ConfigProviderUtils.FindAndLogExceptionAndThrow(ex, Localization.Strings.ConfigStorage.Errors.ErrorGetStorageUrl, true, logOriginalException);
            }

            if (location == null)
            {
                LogHost.LogError(Localization.Strings.ConfigStorage.Errors.StorageUrlIsNull);
                throw new ConfigProviderNullableException(Localization.Strings.ConfigStorage.Errors.StorageUrlIsNull);
            }
            return location;
        }

        public Guid GetStorageId()
        {
            Box<Guid> storageId = null;

            try
            {
                storageId = (Box<Guid>)ServerConnection.SendRequest(new GetStorageIdRequest(ServerUrls, AuthInfo) { TimeoutMs = 60000 });
            }
            catch (Exception ex)
            {
                ConfigProviderUtils.FindAndLogExceptionAndThrow(ex, Localization.Strings.ConfigStorage.Errors.ErrorGetStorageId, true, true);
            }

            // Guid.Empty counts as missing too. For example, a reply of a Box whose Value is
            // Guid.Empty is logged and throws ConfigProviderNullableException, just like a null
            // reply.
            if (storageId == null || storageId.Value == Guid.Empty)
            {
                LogHost.LogError(Localization.Strings.ConfigStorage.Errors.ErrorStorageIdIsnull);
                throw new ConfigProviderNullableException(Localization.Strings.ConfigStorage.Errors.ErrorStorageIdIsnull);
            }
            return storageId.Value;
        }
        public Guid GetServerId(ServerUrls serverUrls)
        {
            // This call uses the serverUrls argument rather than the field, sends no AuthInfo,
            // sets no TimeoutMs and has no try/catch. Errors from SendRequest therefore reach the
            // caller as they are.
            var serverInfo = (ServerInfo)ServerConnection.SendRequest(new ServerInfoRequest(serverUrls));
            if (serverInfo == null)
                throw new ConfigStorageException(string.Format(Localization.Strings.Configurator.ConfigStorage.CantFindServer, serverUrls));

            return serverInfo.ServerId;
        }


        public void ModifyStorageLocation(AuthInfo storageSuperAuthInfo, ServerLocation storageLocation, Guid storageId, string initiatorName)
        {
            // The request carries two credentials, the sender's AuthInfo and storageSuperAuthInfo,
            // along with initiatorName.
            var ex = ServerConnection.SendCommand(new ModifyStorageLocationRequest(ServerUrls, AuthInfo, storageLocation, storageId, storageSuperAuthInfo,
                initiatorName) { TimeoutMs = 120000 });
            if (ex != null)
                ConfigProviderUtils.FindAndLogExceptionAndThrow(ex, Localization.Strings.ConfigStorage.Errors.ErrorSetStorage, true, true, false);
        }

        public void DeactivateStorage()
        {
            var ex = ServerConnection.SendCommand(new DeactivateStorageRequest(ServerUrls, AuthInfo) { TimeoutMs = 60000 });
            // The returned exception is wrapped directly instead of going through
            // FindAndLogExceptionAndThrow, so nothing is logged here.
            if (ex != null)
                throw new ConfigStorageException("Error deactivating EXK on server", ex);
        }

        public void SendAttachSystemToStorage(CommonConfig attachableConfig)
        {
            Exception error = ServerConnection.SendCommand(new AttachSystemToStorageRequest(ServerUrls, attachableConfig, AuthInfo) { TimeoutMs = 240000 });
            // The already-exists case is tested before the general null check. Because is returns
            // false for null, a successful command passes both tests. This branch drops the
            // original exception from the thrown one, so that exception appears only in the log.
            if (error is ConfigStorageServerAlreadyExistsException)
            {
                LogHost.LogException(error, "The server already exists in the system");
                throw new ConfigProviderException(Localization.Strings.ConfigStorage.Errors.ErrorMergeSystems);
            }
            if (error != null)
                ConfigProviderUtils.FindAndLogExceptionAndThrow(error, Localization.Strings.ConfigStorage.Errors.ErrorMergeSystems, true, true);
        }

        public CommonConfigInfo GetSingleServerCommonConfigInfo()
        {
            CommonConfigInfo config = null;
            try
            {
                config = (CommonConfigInfo)ServerConnection.SendRequest(new GetSingleServerCommonConfigInfoRequest(ServerUrls, AuthInfo) { TimeoutMs = 60000 });
            }
            catch (Exception ex)
            {
                ConfigProviderUtils.FindAndLogExceptionAndThrow(ex, Localization.Strings.ConfigStorage.Errors.ErrorGetCommonConfigInfo, true, true);
            }

            if (config == null)
            {
                LogHost.LogError(Localization.Strings.ConfigStorage.Errors.ErrorCommonConfigInfoIsNull);
                throw new ConfigProviderNullableException(Localization.Strings.ConfigStorage.Errors.ErrorCommonConfigInfoIsNull);
            }
            return config;
        }
        public void EmergencyCreateStorage(ServerUrls newServerUrls, Guid newStorageId)
        {
            // The command goes to the current ServerUrls; newServerUrls and newStorageId travel
            // inside it only as data.
            Exception error = ServerConnection.SendCommand(new EmergencyCreateStorageRequest(ServerUrls, AuthInfo, newServerUrls, newStorageId) { TimeoutMs = 120000 });
            if (error != null)
                ConfigProviderUtils.FindAndLogExceptionAndThrow(error, Localization.Strings.ConfigStorage.Errors.ErrorForceCreateStorage, true, true, false);
        }

        public void ChangeUserPassword(AuthInfo oldAuthInfo, string newPassword)
        {
            // The request sends both the current AuthInfo and oldAuthInfo, together with
            // newPassword.
            var error = ServerConnection.SendCommand(new ChangeUserPasswordRequest(ServerUrls, AuthInfo, oldAuthInfo, newPassword) { TimeoutMs = 120000 });
            if (error != null)
                ConfigProviderUtils.FindAndLogExceptionAndThrow(error, "Something went wrong!:(", true, true);
        }
    }
}
