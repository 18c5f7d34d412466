/*
 * Serves plugins their view of the configuration: general and per-channel plugin settings,
 * channels, plans, security objects, server and system names, and archive database connection
 * data. It draws on three sources: the common config reader, a ChannelsConfigReader it builds
 * itself around that same reader, and a system info provider for system lookups. Plugin settings
 * are stored as raw bytes and turned into objects by GeneralSettingsDeserializer or
 * AnalystSettingsDeserializer. Database settings come from none of these sources but from an
 * archive XML file on disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gardalor.Config
{
    public class PluginsConfigReader : IPluginsConfigReader
    {
        private readonly ICommonConfigReader _commonConfigReader;
        private readonly ISystemInfoProvider _systemInfoProvider;
        private readonly IChannelsConfigReader _channelsConfigReader;

        public bool ConfigExists
        {
            get
            {
                return _channelsConfigReader.ConfigExists;
            }
        }

        public ISecObjectDescription RootSecObjectDescription
        {
            get
            {
                return _channelsConfigReader.RootSecObject;
            }
        }

        private CommonConfig CurrentCmnCfg
        {
            get
            {
                return _commonConfigReader.GetCommonConfig();
            }
        }

        /// <summary>
        /// There are no null checks here; the channels reader is built on the same common config
        /// reader, so both see the same config.
        /// </summary>
        public PluginsConfigReader(
            ICommonConfigReader commonConfigReader,
            ISystemInfoProvider systemInfoProvider)
        {
            _commonConfigReader = commonConfigReader;
            _systemInfoProvider = systemInfoProvider;

            _channelsConfigReader = new ChannelsConfigReader(_commonConfigReader);
        }

        /// <summary>
        /// Returns null in three cases: no config (as reported by the channels reader), no entry
        /// for the plugin, or a null entry; otherwise the stored bytes are deserialized on every
        /// call.
        /// </summary>
        public object FindGeneralPluginSettings(Guid pluginId)
        {
            if (!ConfigExists)
            {
                return null;
            }

            var pluginSettings = CurrentCmnCfg.PluginSettings;
            if (!pluginSettings.ContainsKey(pluginId))
            {
                return null;
            }
            var rawSettings = pluginSettings[pluginId];
            if (rawSettings == null)
            {
                return null;
            }
            var reader = new GeneralSettingsDeserializer();
            return reader.DeserializeGeneralSettings(pluginId, rawSettings);
        }

        /// <summary>
        /// Combines general settings with channel-specific ones. Any failure, including a missing
        /// channel or a deserializer error, is wrapped in GardalorException, logged and rethrown,
        /// so callers see one exception type with the original as its inner exception.
        /// </summary>
        public PluginSettings GetFullPluginSettingsForChannel(Guid pluginId, Guid channelId)
        {
            try
            {
                var channelConfig = _channelsConfigReader.FindChannelConfig(channelId);
                if (channelConfig == null)
                {
                    throw new CommonConfigException(
                        string.Format(
                            "Channel {0} does not exist in configuration",
                            channelId));
                }

                // PluginSettings is a struct, since its fields are assigned on an unassigned
                // local, so both fields must be set before it is returned.
                PluginSettings result;
                result.channelSpecificSettings = null;
                result.generalSettings = this.FindGeneralPluginSettings(pluginId);

                var channelDescription = channelConfig.ChDef;
                if (channelDescription != null)
                {
                    // Channel settings are read only for plugins attached to the channel. Analyst
                    // settings are tried first, and event processor settings are used only when
                    // the analyst entry is missing or null; both pass through
                    // AnalystSettingsDeserializer. If neither exists, channelSpecificSettings
                    // stays null.
                    if (channelDescription.IsAttachedAnalyst(pluginId))
                    {
                        byte[] pluginSettings;
                        var reader = new AnalystSettingsDeserializer();
                        if (channelDescription.AnalystsSettings.TryGetValue(pluginId, out pluginSettings) && pluginSettings != null)
                        {
                            result.channelSpecificSettings = reader.DeserializeSettings(pluginId, pluginSettings);
                        }
                        else if (channelDescription.EventProcessorsSettings.TryGetValue(pluginId, out pluginSettings) && pluginSettings != null)
                        {
                            result.channelSpecificSettings = reader.DeserializeSettings(pluginId, pluginSettings);
                        }
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                var errorMessage = string.
                    Format("Could not get the settings of the plugin {0} of the canale {1}", pluginId, channelId);
                var appEx = new GardalorException(errorMessage, ex);
                LogHost.LogException(appEx, string.Empty);
                throw appEx;
            }
        }

        /// <summary>
        /// Returns null for an unknown channel instead of throwing, unlike
        /// GetFullPluginSettingsForChannel.
        /// </summary>
        public IChannelDescription FindChannel(Guid channelGuid)
        {
            var channelConfig = _channelsConfigReader.FindChannelConfig(channelGuid);
            if (channelConfig == null)
            {
                return null;
            }
            return channelConfig.ChDef;
        }

        /// <summary>
        /// Both this method and GetServerName check ConfigExists first and throw
        /// InvalidOperationException when no config is loaded.
        /// </summary>
        public Guid GetServerIdByChannel(Guid channelId)
        {
            if (!_commonConfigReader.ConfigExists)
            {
                throw new InvalidOperationException("The config is not loaded, everything is in vain. {A6B42A37-AC33-46E0-BF53-9D142BEA0336}");
            }

            return _commonConfigReader.GetCommonConfig().GetServerByChannel(channelId).Id;
        }

        public string GetServerName(Guid serverId)
        {
            if (!_commonConfigReader.ConfigExists)
            {
                throw new InvalidOperationException("The config is not loaded, everything is in vain. {A6B42A37-AC33-46E0-BF53-9D142BEA0337}");
            }

            return _commonConfigReader.GetCommonConfig().GetServerName(serverId);
        }

        /// <summary>
        /// System lookups go straight to the provider, with no config check.
        /// </summary>
        public Guid GetSystemIdByServer(Guid serverId)
        {
            return _systemInfoProvider.GetSystemIdByServer(serverId);
        }

        public string GetSystemName(Guid systemId)
        {
            return _systemInfoProvider.GetSystemName(systemId);
        }

        public IEnumerable<IChannelDescription> GetChannels()
        {
            // Lazy: the Select runs only when the result is enumerated, so ChDef is read at that
            // time.
            return _channelsConfigReader.GetAllConfigs().Select(channelFullConfig => channelFullConfig.ChDef);
        }

        /// <summary>
        /// An iterator method, so nothing runs, not even the config read, until enumeration starts.
        /// The first entry of Servers is taken as the current server; with no servers, ToList()[0]
        /// throws ArgumentOutOfRangeException at the first MoveNext. Channels are kept when their
        /// bound server id equals that server's id.
        /// </summary>
        public IEnumerable<IChannelDescription> GetCurrentServerChannels()
        {
            IEnumerable<ChannelFullConfig> allChannelFullConfig = _channelsConfigReader.GetAllConfigs();
            CommonConfig cmnCfg = _commonConfigReader.GetCommonConfig();
            Guid currentServerId = cmnCfg.Servers.ToList()[0].Id;
            foreach (ChannelFullConfig channelFullConfig in allChannelFullConfig)
            {
                if (channelFullConfig.Bindings.ServerId == currentServerId)
                {
                    yield return channelFullConfig.ChDef;
                }
            }
        }

        /// <summary>
        /// The config id is read once and attached to each plan, so each PlanDescription can build
        /// its image path; the plans are wrapped lazily during enumeration.
        /// </summary>
        public IEnumerable<IPlanDescription> GetPlans()
        {
            var commonConfigId = _commonConfigReader.GetCommonConfig().Id;
            return _commonConfigReader
                .GetCommonConfig()
                .Plans
                .Select(plan => new PlanDescription(commonConfigId, plan));
        }

        public IEnumerable<ISecObjectDescription> GetSecObjects()
        {
            return _channelsConfigReader.SecObjects;
        }

        public bool IsChannelExist(Guid channelId)
        {
            return _channelsConfigReader.IsChannelExist(channelId);
        }

        /// <summary>
        /// Ignores the in-memory config and reads the archive system XML file instead. It throws
        /// FileNotFoundException when the file is missing, returns null when deserialization yields
        /// null, and throws NotImplementedException for any type other than Firebird or PostgreSQL.
        /// Each branch copies the IP, port, user and password of its section into a new
        /// DatabaseConfig.
        /// </summary>
        public DatabaseConfig GetDatabaseConfig(ArchiveDatabaseType dbType = ArchiveDatabaseType.Firebird)
        {
            string pathToUnembededConfig = MacroscopPaths.ArchiveSystemXmlFilePath;
            if (!FileExchangeHelper.FileExists(pathToUnembededConfig))
            {
                throw new System.IO.FileNotFoundException("Database config not exist. " + pathToUnembededConfig);
            }

            DatabaseConfig databaseConfig = null;

            var archiveConfig = Archiving.ArchiveConfig.Deserialize(pathToUnembededConfig, pathToUnembededConfig);
            if (archiveConfig == null) return null;

            switch (dbType)
            {
                case ArchiveDatabaseType.Firebird:
                    var firebirdConfig = archiveConfig.FirebirdConfig;
                    databaseConfig = new DatabaseConfig(
                        firebirdConfig.Ip,
                        firebirdConfig.Port,
                        firebirdConfig.User,
                        firebirdConfig.Password);
                    break;
                case ArchiveDatabaseType.PostgreSql:
                    var postgreSqlConfig = archiveConfig.PostgreSqlConfig;
                    databaseConfig = new DatabaseConfig(
                        postgreSqlConfig.Ip,
                        postgreSqlConfig.Port,
                        postgreSqlConfig.User,
                        postgreSqlConfig.Password);
                    break;
                default:
                    throw new NotImplementedException(string.Format("Unknown archive database type {0}", dbType));
            }

            return databaseConfig;
        }
    }

    /// <summary>
    /// Wraps a Plan together with the id of the common config it came from.
    /// </summary>
    public class PlanDescription : IPlanDescription
    {
        private readonly Guid _commonConfigId;
        private readonly Plan _sourcePlan;
        public Guid ImageId { get { return _sourcePlan.ImageId; } }
        public string Name { get { return _sourcePlan.Name; } }

        public PlanDescription(Guid commonConfigId, Plan sourcePlan)
        {
            _commonConfigId = commonConfigId;
            _sourcePlan = sourcePlan;
        }

        /// <summary>
        /// The path is the client plans folder, then the config id, then the image id, e.g.
        /// &lt;plans folder&gt;/&lt;config id&gt;/&lt;image id&gt;, with both ids in default Guid
        /// format.
        /// </summary>
        public string GetFullPathToImage()
        {
            return System.IO.Path.Combine(
                MacroscopPaths.PlansImagesClientPath,
                _commonConfigId.ToString(),
                ImageId.ToString());
        }

        /// <summary>
        /// Returns the wrapped Plan itself, not a copy, typed as object.
        /// </summary>
        public object GetSource()
        {
            return _sourcePlan;
        }
    }
}
