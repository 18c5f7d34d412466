/*
 * Reads and writes three separately stored server configuration items (the common config, the
 * server ID string and the server settings), each through its own CycledFileKeeper, all sharing
 * one logger. The read methods do not throw when a keeper cannot read: they log the failure and
 * return null or Guid.Empty. GetServerPort combines them. It prefers the common config entry for
 * this server's ID, falls back to the server settings, and then falls back to 8080. Before server
 * settings are saved, they are stamped with the current edition and process identity.
 */
using System;
using Gardalor.Config;
using Gardalor.Logging;
using Gardalor.Util;

namespace Gardalor.ConfigProviding
{
    public class SingleServerConfigModifier : IService, ISingleServerConfigWriter, ISingleServerConfigReader
    {
        private readonly CycledFileKeeper<CommonConfig> _commonConfigKeeper;
        private readonly CycledFileKeeper<string> _serverIdKeeper;
        private readonly CycledFileKeeper<ServerSettings> _serverSettingsKeeper;
        private readonly IMcLogger _logger = LogHost.GetLogger2("ConfigStorage_Server");

        /// <summary>
        /// allowCache is passed to all three keepers; only the server ID keeper gets true as its
        /// last argument.
        /// </summary>
        public SingleServerConfigModifier(bool allowCache = false)
        {
            _commonConfigKeeper = new CycledFileKeeper<CommonConfig>(FileNames.SingleServerConfigFilePath, _logger, allowCache, false);
            _serverIdKeeper = new CycledFileKeeper<string>(FileNames.ServerIdFilePath, _logger, allowCache, true);
            _serverSettingsKeeper = new CycledFileKeeper<ServerSettings>(FileNames.ServerConfigFilePath, _logger, allowCache, false);
        }

        public SingleServerConfig TryGetSingleServerConfig()
        {
            CommonConfig commonConfig;
            if ( _commonConfigKeeper.TryGetData(out commonConfig) )
            {
                return new SingleServerConfig(commonConfig);
            }

            _logger.LogInfo(string.Format("{0} не удалось прочитать файл конфигурации сервера", nameof(SingleServerConfigModifier)));
            return null;
        }

        /// <summary>
        /// If the stored string is not in a GUID format, the Guid constructor throws instead of
        /// this method returning Guid.Empty.
        /// </summary>
        public Guid TryGetServerId()
        {
            string data;
            if ( _serverIdKeeper.TryGetData(out data) )
            {
                return new Guid(data);
            }

            _logger.LogInfo(string.Format("{0} не удалось прочитать идентификатор сервера", nameof(SingleServerConfigModifier)));
            return Guid.Empty;
        }

        public ServerSettings TryGetServerSettings()
        {
            ServerSettings settings;
            if ( _serverSettingsKeeper.TryGetData(out settings) )
            {
                return settings;
            }

            _logger.LogInfo(string.Format("{0} не удалось прочитать файл конфигурации сервера", nameof(SingleServerConfigModifier)));
            return null;
        }

        /// <summary>
        /// If neither the common config nor the settings can be read, the result is 8080. If a
        /// common config exists but GetServer finds no entry for the stored ID, the result is also
        /// 8080; this includes Guid.Empty when the ID is unreadable, and the settings file is not
        /// consulted in that case.
        /// </summary>
        public int GetServerPort()
        {
            var singleServerConfig = TryGetSingleServerConfig();
            if ( singleServerConfig == null )
            {
                var serverSettings = TryGetServerSettings();
                return serverSettings == null ? 8080 : serverSettings.ServerPort;
            }

            var instanceId = TryGetServerId();
            var serverInfo = singleServerConfig.Config.GetServer(instanceId);
            return serverInfo == null ? 8080 : serverInfo.Port;
        }

        public void SaveSingleServerConfig(SingleServerConfig singleServerConfig)
        {
            _commonConfigKeeper.TrySaveData(singleServerConfig.Config);
        }

        /// <summary>
        /// The new ID is returned whatever the outcome of TrySaveData, because that call's result
        /// is not checked.
        /// </summary>
        public Guid GenerateNewServerId()
        {
            var newServerId = Guid.NewGuid();
            _serverIdKeeper.TrySaveData(newServerId.ToString());
            return newServerId;
        }

        public void SaveServerSettings(ServerSettings serverSettings)
        {
            ModifyServerSettings(ref serverSettings);
            _serverSettingsKeeper.TrySaveData(serverSettings);
        }

        public ServerSettings GenerateNewServerSettings()
        {
            // The mobile push flag is set through a nested object initializer on the
            // GatewaySettings instance the constructor provides, and the settings are persisted
            // before being returned.
            var serverSettings = new ServerSettings(AppHelpers.PlatformServices.GetCurrentClientEditionDescriptor().GetEditionSpecificSettings()) { GatewaySettings = { IsMobilePushEnabled = true } };
            SaveServerSettings(serverSettings);
            return serverSettings;
        }

        /// <summary>
        /// Overwrites the edition with the running server's edition. Sets IsServerRunNotAsSystem to
        /// whether the current Windows identity is not the system account; if GetCurrent yields
        /// null, that flag is left unchanged.
        /// </summary>
        private void ModifyServerSettings(ref ServerSettings serverSettings)
        {
            if ( serverSettings.MacroscopEdition != MacroscopEditionCapabilities.GetCurrentServerEdition() )
            {
                serverSettings.MacroscopEdition = MacroscopEditionCapabilities.GetCurrentServerEdition();
            }

            var currentIdentity = System.Security.Principal.WindowsIdentity.GetCurrent();
            if ( currentIdentity != null && serverSettings.IsServerRunNotAsSystem != !currentIdentity.IsSystem )
            {
                serverSettings.IsServerRunNotAsSystem = !currentIdentity.IsSystem;
            }
        }
    }
}
