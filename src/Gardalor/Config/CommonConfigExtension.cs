/*
 * Extension methods over the shared configuration that answer per-channel access questions for
 * user groups, list analytics plugins and resolve their zones, prune channel bindings, and decide
 * whether a newly received configuration differs from the current one in ways a video client must
 * react to. The access checks all end in the forbidden-group tests of ChannelBindings.
 * IsClientConfigChanged runs most of the private comparison helpers at the bottom in a fixed order
 * and returns true at the first difference. It also reads the session user from
 * CommonConfigHelper.CurrentUser, so a current user must be set before it is called.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Gardalor.ActiveDirectory;
using Gardalor.Analysis;
using Gardalor.Analysis.VideoAnalysts;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

namespace Gardalor.Config
{
    /// <summary>
    /// Holds no state of its own; the change detector and the zone lookups also read static hosts
    /// (CommonConfigHelper, ApplicationHost) besides their arguments.
    /// </summary>
    public static class CommonConfigExtension
    {
        /// <summary>
        /// Получить разрешения у асосциированной с пользователем группы.
        /// </summary>
        /// <param name="commonConfig">Общий конфиг.</param>
        /// <param name="user">Пользователь.</param>
        /// <param name="channelId">Ид. канала..</param>
        /// <returns></returns>
        public static bool IsGrantedRtForUser(this CommonConfig commonConfig, User user, Guid channelId)
        {
            // The user is checked here because the group-level method validates only the config; a
            // null commonConfig still surfaces as ArgumentNullException from IsGrantedRtForGroup.
            if (user == null)
                throw new ArgumentNullException("user");
            return commonConfig.IsGrantedRtForGroup(user.Group, channelId);
        }

        public static bool IsGrantedArchiveForUser(this CommonConfig commonConfig, User user, Guid channelId)
        {
            // Same pattern as the real-time variant, but routed to the archive right of the user's
            // group.
            if (user == null)
                throw new ArgumentNullException("user");
            return commonConfig.IsGrantedArchiveForGroup(user.Group, channelId);
        }

        public static bool IsGrantedRtForGroup(this CommonConfig commonConfig, UserGroup userGroup, Guid channelId)
        {
            if (commonConfig == null)
                throw new ArgumentNullException("commonConfig");

            // The system event channel bypasses bindings entirely, so it is granted to any group
            // even when no binding entry exists for it.
            if (channelId == CoreEvent.SystemEventId) // Системный канал
                return true;

            // A channel with no binding entry is denied, whereas a channel with a binding is
            // allowed unless the group is in its real-time forbidden list.
            if (!commonConfig.ChannelsBindings.ContainsKey(channelId))
                return false;

            return !commonConfig.ChannelsBindings[channelId].IsRealTimeForbidden(userGroup);
        }

        public static bool IsGrantedArchiveForGroup(this CommonConfig commonConfig, UserGroup userGroup, Guid channelId)
        {
            if (commonConfig == null)
                throw new ArgumentNullException("commonConfig");

            // Same order as the real-time check: system channel first, then a missing binding as
            // denial, then the archive forbidden list.
            if (channelId == CoreEvent.SystemEventId) // Системный канал
                return true;

            if (!commonConfig.ChannelsBindings.ContainsKey(channelId))
                return false;
            
            return !commonConfig.ChannelsBindings[channelId].IsArchiveForbidden(userGroup);
        }

        public static bool IsGrantedConfigureForGroup(this CommonConfig commonConfig, UserGroup userGroup, Guid channelId)
        {
            if (commonConfig == null)
                throw new ArgumentNullException("commonConfig");

            if (channelId == Guid.Empty)
                return true;

            ChannelBindings bindings;
            // TryGetValue does the existence test and the fetch in one lookup, where the two
            // methods above use ContainsKey plus the indexer; the outcome is the same.
            if (!commonConfig.ChannelsBindings.TryGetValue(channelId, out bindings))
                return false;

            return !bindings.IsConfigureForbidden(userGroup);
        }

        /// <summary>
        /// Получить подключенные к каналу плагины аналитики.
        /// </summary>
        /// <param name="chDef">Описание видеоканала.</param>
        /// <param name="channelId">Идентификатор видеоканала.</param>
        /// <returns>Список идентификаторов плагинов, настроенных на канале.</returns>
        public static List<Guid> GetAvailableAnalystPlugins(this SecChannel chDef, Guid channelId)
        {
            // A missing channel yields an empty list rather than null, so callers can iterate
            // without checks.
            var analystPlugins = new List<Guid>();

            if (chDef == null)
                return analystPlugins;

            // Result order is attached analysts, then event processors, then enabled built-in
            // camera analysts; nothing removes duplicates, so an id found in two sources appears
            // twice.
            if (chDef.AttachedAnalysts.Count != 0)
                analystPlugins.AddRange(chDef.AttachedAnalysts);
            if (chDef.AttachedEventProcessors.Count != 0)
                analystPlugins.AddRange(chDef.AttachedEventProcessors);

            // Built-in analysts come from the camera settings read by CameraSettingsReader, and
            // only entries flagged IsAnalystEnabled contribute their Id.
            var enabledCameraAnalysts = CameraSettingsReader.LoadCameraBuiltInAnalystSettings(chDef).CameraBuiltInAnalystsSettings
                .Where(cameraBuiltInAnalystSettings => cameraBuiltInAnalystSettings.IsAnalystEnabled)
                .Select(cameraBuiltInAnalystSettings => cameraBuiltInAnalystSettings.Id);
            analystPlugins.AddRange(enabledCameraAnalysts);

            return analystPlugins;
        }

        /// <summary>
        /// Compares each group of the old config with the group of the same id in the new config
        /// and returns the new instances whose rights changed; an empty list comes back when either
        /// config is null.
        /// </summary>
        public static List<UserGroup> GetGroupsWithChangedRights(this CommonConfig oldConfig, CommonConfig newConfig)
        {
            var changedUserGroups = new List<UserGroup>();

            // В случае если конфиги еще не инициализированы, ничего не предпринимаем
            if (oldConfig == null || newConfig == null)
                return changedUserGroups;

            // Перебираем все старые группы и сравниваем с новыми
            foreach (UserGroup userGroup in oldConfig.UserGroups)
            {
                // Groups deleted in the new config are skipped, and groups that exist only in the
                // new config are never visited, so the result covers only groups present in both.
                if (!newConfig.UserGroupExists(userGroup.Id))
                    continue;

                var newUserGroup = newConfig.GetGroupById((userGroup.Id));

                // A group is reported when its own object differs or when its archive or real-time
                // grant on any shared channel flipped; example: an equal group object, but channel
                // X added to its real-time forbidden list, makes IsDifferentRightsOnChannels true
                // and the group is added.
                if (userGroup.Equals(newUserGroup) &&
                    !IsDifferentRightsOnChannels(oldConfig, newConfig, userGroup, newUserGroup))
                {
                    continue;
                }
      
                // The instance from the new config is returned, so callers get the updated rights
                // object.
                changedUserGroups.Add(newUserGroup);
            }

            return changedUserGroups;
        }

        /// <summary>
        /// Определяет, есть ли существенное различие в конфигах видеоклиента.
        /// </summary>
        /// <param name="oldConfig">Старый конфиг.</param>
        /// <param name="newConfig">Новый конфиг</param>
        /// <returns>True, если конфиги есть разные.</returns>
        public static bool IsClientConfigChanged(this CommonConfig oldConfig, CommonConfig newConfig)
        {
            // With either side missing, no change is reported.
            if (oldConfig == null || newConfig == null)
                return false;
            try
            {
                // Checks run from global sections down to per-channel details and stop at the
                // first difference; any exception inside, including one from a null section, is
                // logged and reported as a change by the catch below.
                var newMaps = oldConfig.SecMapsSwitchers;
                var oldMaps = newConfig.SecMapsSwitchers;
                if (!EqualityHelper.AreObjectsTheSame(newMaps, oldMaps))
                    return true;

                // Если план сменить например скриншотом, нужно будет обновить
                var newPlans = oldConfig.Plans ?? new List<Plan>();
                // Null plan lists are normalized to empty, so null versus an empty list does not
                // count as a change.
                var oldPlans = newConfig.Plans ?? new List<Plan>();
                if (!EqualityHelper.AreObjectsTheSame(newPlans, oldPlans))
                    return true;

                // Включенный/выключенный архив
                var archiveEnabledOld = oldConfig.ArchiveServiceSettings.IsArchiveServiceEnabled;
                // Only the enabled flag of the archive service is compared; other archive settings
                // are not looked at.
                var archiveEnabledNew = newConfig.ArchiveServiceSettings.IsArchiveServiceEnabled;
                if (archiveEnabledOld != archiveEnabledNew)
                    return true;

                var groupsOld = oldConfig.UserGroups;
                var groupsNew = newConfig.UserGroups;
                if (!EqualityHelper.AreObjectsTheSame(groupsOld, groupsNew))
                    return true;

                // Only the Active Directory group entries among the users are compared here; of
                // the ordinary users, only the session user is checked further down.
                var oldAdGroups = oldConfig.Users.Where(u => u is ActiveDirectoryGroup).ToArray();
                var newAdGroups = newConfig.Users.Where(u => u is ActiveDirectoryGroup).ToArray();
                if (!EqualityHelper.AreObjectsTheSame(oldAdGroups, newAdGroups))
                    return true;

                // Null binding dictionaries become empty ones, and these same normalized instances
                // are used by the per-channel loop below.
                Dictionary<Guid, ChannelBindings> newBindings = newConfig.ChannelsBindings ?? new Dictionary<Guid, ChannelBindings>();
                Dictionary<Guid, ChannelBindings> oldBindings = oldConfig.ChannelsBindings ?? new Dictionary<Guid, ChannelBindings>();
                if (!AreChannelsBindingsTheSame(newBindings, oldBindings))
                    return true;

                var channelsConfigNew = newConfig.ChannelsConfig;
                var channelsConfigOld = oldConfig.ChannelsConfig;
                // Channel lists are compared by count and then by looking up each channel by id
                // and comparing values.
                if (!AreSecChannelsTheSame(channelsConfigNew, channelsConfigOld))
                    return true;

                // Compares the object tree hanging under the root object of each channel config.
                var structOld = channelsConfigNew.RootSecObject.ChildObject;
                var structNew = channelsConfigOld.RootSecObject.ChildObject;
                if (!EqualityHelper.AreObjectsTheSame(structOld, structNew))
                    return true;

                // Everything below is judged from the session user's group: a channel difference
                // matters only if that group may see the channel in real time or in archive.
                var rightsGroup = CommonConfigHelper.CurrentUser.Group;

                var identicalChannels = new List<Guid>();

                // For each new key, real-time visibility is checked first. Visible on both sides:
                // the channel, its server and its maps are compared. Visible on one side only:
                // changed. Hidden on both: ignored. Keys present on both sides that pass are
                // recorded in identicalChannels.
                foreach (var bindingKey in newBindings.Keys)
                {
                    if (oldBindings.ContainsKey(bindingKey))
                    {
                        if (!newBindings[bindingKey].IsRealTimeForbidden(rightsGroup))
                        {
                            if (!oldBindings[bindingKey].IsRealTimeForbidden(rightsGroup))
                            {
                                //группа не запрещена на канале, проверяем изменения в самом канале
                                var newChannel = channelsConfigNew.GetChannel(bindingKey);
                                var oldChannel = channelsConfigOld.GetChannel(bindingKey);
                                if (!EqualityHelper.AreObjectsTheSame(newChannel, oldChannel))
                                    return true;

                                //может быть сменился сервер видео на канале или порт
                                if (IsDifferentServerInfoOnChannel(oldConfig, newConfig, bindingKey))
                                    return true;

                                //проверяем список карт привязанных к каналу
                                if (!EqualityHelper.AreObjectsTheSame(newBindings[bindingKey].MapsList, oldBindings[bindingKey].MapsList))
                                    return true;
                            }
                            else
                            {
                                return true;
                            }
                        }
                        else
                        {
                            if (!oldBindings[bindingKey].IsRealTimeForbidden(rightsGroup))
                                return true;
                        }
                        // Recorded only after the real-time checks found no difference; the
                        // archive pass below may add the same key, which is why it tests Contains
                        // first.
                        identicalChannels.Add(bindingKey);
                    }
                    else
                    {
                        //такой канал возможно удалили
                        if (! newBindings[bindingKey].IsRealTimeForbidden(rightsGroup))
                            return true;
                    }


                    // The archive pass repeats the same visibility matrix but compares only the
                    // channel object; the server and map checks belong to the real-time pass
                    // alone.
                    if (oldBindings.ContainsKey(bindingKey))
                    {
                        if (!newBindings[bindingKey].IsArchiveForbidden(rightsGroup))
                        {
                            if (!oldBindings[bindingKey].IsArchiveForbidden(rightsGroup))
                            {
                                var newChannel = channelsConfigNew.GetChannel(bindingKey);
                                var oldChannel = channelsConfigOld.GetChannel(bindingKey);
                                if (!EqualityHelper.AreObjectsTheSame(newChannel, oldChannel))
                                    return true;
                            }
                            else
                            {
                                return true;
                            }
                        }
                        else
                        {
                            if (!oldBindings[bindingKey].IsArchiveForbidden(rightsGroup))
                                return true;
                        }
                        if (!identicalChannels.Contains(bindingKey))
                            identicalChannels.Add(bindingKey);
                    }
                    else
                    {
                        //такой канал возможно удалили
                        if (!newBindings[bindingKey].IsArchiveForbidden(rightsGroup))
                            return true;
                    }
                }


                // A count mismatch means some old keys were never matched. Example: old {A, B} and
                // new {A} with A unchanged gives 1 against 2, so B is inspected and counts as a
                // change if the group could see it in old real time or archive.
                if (identicalChannels.Count != oldBindings.Count)
                {
                    foreach (var oldBindingKey in oldBindings.Keys)
                    {
                        bool contains = identicalChannels.Contains(oldBindingKey);

                        // Old-only channels hidden from the group for both rights are ignored.
                        if (!contains && (!oldBindings[oldBindingKey].IsRealTimeForbidden(rightsGroup) || !oldBindings[oldBindingKey].IsArchiveForbidden(rightsGroup)))
                            return true;
                    }
                }

                //если у текущего пользователя сменился пароль или его заблокировали
                var oldCurUser = CommonConfigHelper.CurrentUser;
                // Both lookups use the id of the session user. The comparison assumes the user
                // exists in both configs; if a lookup returns null, the exception is caught below
                // and the method reports a change.
                var newCurUser = newConfig.GetUserById(oldCurUser.Id);
                var oldConfigCurUser = oldConfig.GetUserById(oldCurUser.Id);
                // A changed password hash or a blocked session user forces a change; other fields
                // of that user are not compared here.
                if (oldConfigCurUser.PassHash != newCurUser.PassHash)
                {
                    return true;
                }
                if (newCurUser.IsBlocked)
                {
                    return true;
                }

                if (!EqualityHelper.AreObjectsTheSame(oldConfig.ArchiveMarkCategories, newConfig.ArchiveMarkCategories))
                {
                    return true;
                }

                // Time zones and then per-plugin settings are the last checks; reaching the end
                // with no difference returns false.
                if (AreTimeZoneSettingsChanged(newConfig, oldConfig))
                {
                    return true;
                }

                if (ArePluginSettingChanged(newConfig, oldConfig))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                // Any failure during comparison counts as a change, so the client reloads rather
                // than keeps a possibly stale view.
                LogHost.LogException(e, "Error when comparing configurations.");
                return true;
            }

            return false;
        }

        private static bool ArePluginSettingChanged(CommonConfig newConfig, CommonConfig oldConfig)
        {
            // Only plugins attached as analysts on some channel of the new config are considered;
            // event processors, and settings of plugins attached nowhere, never trigger a change.
            var enabledPlugins = newConfig.ChannelsConfig.SecChannels
                .SelectMany(channel => channel.AttachedAnalysts).Distinct().ToList();
            
            foreach (var kvp in newConfig.PluginSettings)
            {
                var pluginId = kvp.Key;
                if (!enabledPlugins.Contains(pluginId))
                    continue;

                // A plugin absent from the old settings leaves oldSettings null, so non-null new
                // bytes are compared against null; both null is treated as unchanged. Plugins
                // present only in the old settings are not visited.
                oldConfig.PluginSettings.TryGetValue(pluginId, out var oldSettings);
                var newSettings = kvp.Value;
                if (newSettings != null || oldSettings != null)
                    if (!EqualityHelper.AreBytesEquals(newSettings, oldSettings))
                        return true;
            }

            return false;
        }

        /// <summary>
        /// Получить все доступные зоны анализа для указанного канала и подключённого плагина.
        /// С учетом настроек плагина.
        /// </summary>
        /// <param name="commonConfig">Конфигурация.</param>
        /// <param name="videoAnalystId">Ид. плагина.</param>
        /// <param name="channelId">Ид. канала.</param>
        /// <returns>Зоны анализа.</returns>
        public static List<VideoAnalystZone> GetVideoAnalystZones(this CommonConfig commonConfig, Guid channelId, Guid videoAnalystId)
        {
            if (commonConfig == null)
                throw new ArgumentNullException("commonConfig");
            // An unknown channel id throws, unlike the plugin checks below, which return an empty
            // list.
            var chDef = commonConfig.ChannelsConfig.GetChannel(channelId);
            if (chDef == null)
                throw new ArgumentOutOfRangeException("channelId");

            var analystZones = new List<VideoAnalystZone>();

            // For this one plugin id the zones are taken straight from the channel's Zones, mapped
            // to ZoneId and Name, without reading any plugin settings.
            if (videoAnalystId.Equals(new Guid("62389AA2-1481-4278-BB15-AC4996BF4418")))
            {
                //плагин движения. матит больше 1 зоны
                var zones = chDef.Zones.Select(zone => new VideoAnalystZone(zone.ZoneId, zone.Name));
                analystZones.AddRange(zones);
                return analystZones;
            }

            // Any other plugin must be attached to the channel and registered with the plugin host
            // as a video analyst or as a client; otherwise the result is empty.
            var analystPlugins = chDef.AttachedAnalysts;
            if (!analystPlugins.Contains(videoAnalystId))
                return analystZones;
            PropertyDescriptorInfo pluginInfo;
            if (!ApplicationHost.PluginHost.VideoAnalysts.TryGetValue(videoAnalystId, out pluginInfo))
                if (!ApplicationHost.PluginHost.VideoAnalystClients.TryGetValue(videoAnalystId, out pluginInfo))
                    return analystZones;

            try
            {
                byte[] analystSettings;
                // Settings come from the channel's per-analyst settings bytes; with no entry, or
                // null bytes, no instance is created and the list stays empty.
                if (chDef.AnalystsSettings != null && chDef.AnalystsSettings.TryGetValue(videoAnalystId, out analystSettings) &&
                    analystSettings != null)
                {
                    var deserializer = new AnalystSettingsDeserializer();
                    var settings = deserializer.DeserializeSettings(videoAnalystId, analystSettings);
                    // A fresh instance of the plugin type is created only to call GetZones with
                    // the deserialized settings; it needs a parameterless constructor, and a
                    // failure here lands in the catch.
                    var obj = Activator.CreateInstance(pluginInfo.ValueType);
                    var zones = new List<VideoAnalystZone>();

                    if (obj is VideoAnalyst)
                    {
                        var analyst = (VideoAnalyst) obj;
                        zones = analyst.GetZones(settings);
                    }
                    else if (obj is IVideoAnalystClient)
                    {
                        var analyst = (IVideoAnalystClient) obj;
                        zones = analyst.GetZones(settings);
                    }
                    // If the instance is neither kind, zones stays an empty list and nothing is
                    // added.
                    analystZones.AddRange(zones);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed; AddRange runs last, so after an exception the
                // caller gets an empty list.
                LogHost.LogException(ex, "CommonConfigExtension -> GetVideoAnalystZones");
            }
            return analystZones;
        }

        /// <summary>
        /// Получить все доступные зоны анализа для указанного канала и подключённого плагина.
        /// Только для плагинов, поддерживающих IGeneralZonesAnalyst.
        /// С учетом настроек плагина.
        /// </summary>
        /// <param name="commonConfig">Конфигурация.</param>
        /// <param name="videoAnalystId">Ид. плагина.</param>
        /// <param name="channelId">Ид. канала.</param>
        /// <returns>Зоны анализа.</returns>
        public static List<VideoAnalystZone> GetVideoAnalystGeneralZones(
            this CommonConfig commonConfig, Guid channelId, Guid videoAnalystId)
        {
            if (commonConfig == null)
                throw new ArgumentNullException("commonConfig");
            var chDef = commonConfig.ChannelsConfig.GetChannel(channelId);
            if (chDef == null)
                throw new ArgumentOutOfRangeException("channelId");

            var analystZones = new List<VideoAnalystZone>();

            // Same gating as GetVideoAnalystZones, but without the special plugin id.
            var analystPlugins = chDef.AttachedAnalysts;
            if (!analystPlugins.Contains(videoAnalystId))
                return analystZones;
            PropertyDescriptorInfo pluginInfo;
            if (!ApplicationHost.PluginHost.VideoAnalysts.TryGetValue(videoAnalystId, out pluginInfo))
                if (!ApplicationHost.PluginHost.VideoAnalystClients.TryGetValue(
                    videoAnalystId, out pluginInfo))
                    return analystZones;

            try
            {
                byte[] settingsBytes;
                // Unlike GetVideoAnalystZones, settings come from the config-wide PluginSettings
                // instead of the channel and are read by GeneralSettingsDeserializer.
                if (commonConfig.PluginSettings != null
                    && commonConfig.PluginSettings.TryGetValue(videoAnalystId, out settingsBytes)
                    && settingsBytes != null)
                {
                    var deserializer = new GeneralSettingsDeserializer();
                    var settings = deserializer.DeserializeGeneralSettings(videoAnalystId, settingsBytes);
                    var obj = Activator.CreateInstance(pluginInfo.ValueType);
                    var zones = new List<VideoAnalystZone>();

                    // Only IGeneralZonesAnalyst implementations yield zones; other registered
                    // plugins give an empty list.
                    if (obj is IGeneralZonesAnalyst)
                    {
                        var analyst = (IGeneralZonesAnalyst)obj;
                        zones = analyst.GetGeneralZones(settings);
                    }
                    analystZones.AddRange(zones);
                }
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, "CommonConfigExtension -> GetVideoAnalystGeneralZones");
            }
            return analystZones;
        }

        public static string GetIpAndPortStringOrEmpty(this SecChannel secChannel)
        {
            if (secChannel == null)
                return String.Empty;

            var camId = secChannel.Ip;
            if (camId.StartsWith("rtsp://", StringComparison.InvariantCultureIgnoreCase))
                camId = camId.Substring(7);
            //login:password@ip:port/...
            var pos = camId.IndexOf('@');
            // Without '@', IndexOf gives -1 and Substring(0) keeps the whole string.
            camId = camId.Substring(pos + 1);
            pos = camId.IndexOf('/');
            // The check is pos > 0, so a '/' in the first position does not cut the string.
            if (pos > 0)
                camId = camId.Substring(0, pos);
            return camId;
        }

        public static CultureInfo GetAllowedLanguage(this CommonConfig commonConfig)
        {
            if (commonConfig == null)
                throw new ArgumentNullException("commonConfig");

            // The first server whose license is not multi-language decides the language; with no
            // such server, or no servers at all, the multi-language value is returned.
            var noMultiLangServer = commonConfig.Servers.FirstOrDefault(srv => !srv.LicParams.IsMultiLanguage);
            return noMultiLangServer != null ? noMultiLangServer.LicParams.Language : LicLanguageHelper.MultiLanguage;
        }

        public static ChannelBindings TryGetBindings(this CommonConfig commonConfig, Guid channelId)
        {
            if (commonConfig == null)
                throw new ArgumentNullException("commonConfig");

            ChannelBindings bindings;
            // A missing channel gives null instead of the exception the dictionary indexer would
            // throw.
            if (commonConfig.ChannelsBindings.TryGetValue(channelId, out bindings))
                return bindings;

            return null;
        }

        public static void CheckChannelBindingsInConfig(this CommonConfig config)
        {
            // ToDictionary throws ArgumentException if two groups share an Id, before any binding
            // is touched.
            var userGroupsDictionary = config.UserGroups.ToDictionary(group => group.Id, group => group);
            // Prunes the archive, real-time and configure forbidden-group lists of each binding so
            // that they only reference groups still present in UserGroups.
            foreach (var chDef in config.ChannelsBindings)
            {
                RemoveNonexistentGroups(chDef.Value.ForbiddenGroupsArchive, userGroupsDictionary);
                RemoveNonexistentGroups(chDef.Value.ForbiddenGroupsRT, userGroupsDictionary);
                RemoveNonexistentGroups(chDef.Value.ForbiddenGroupsConfigure, userGroupsDictionary);
            }
        }

        public static bool IsBotServiceIntegrationActive(this CommonConfig config)
        {
            return !config.BotServiceSettings.IsBotServiceIntegrationDisabled;
        }

        public static void UpdateHashStringsOfAllChannels(this CommonConfig config)
        {
            foreach (var channel in config.ChannelsConfig.SecChannels)
            {
                channel.UpdateHashString();
            }
        }

        private static bool AreChannelsBindingsTheSame(Dictionary<Guid, ChannelBindings> newConfigChannelsBindings, Dictionary<Guid, ChannelBindings> oldConfigChannelsBindings)
        {
            // Null on either side counts as different; IsClientConfigChanged never passes null
            // because it normalizes first.
            if (newConfigChannelsBindings == null || oldConfigChannelsBindings == null)
                return false;

            // Equal counts plus every new key found in the old dictionary imply the same key set,
            // so the loop need not check the other direction.
            if (newConfigChannelsBindings.Count != oldConfigChannelsBindings.Count)
                return false;

            foreach (var sourceChannelsBinding in newConfigChannelsBindings.Keys)
            {
                var bindingNew = newConfigChannelsBindings[sourceChannelsBinding];
                if (!oldConfigChannelsBindings.TryGetValue(sourceChannelsBinding, out var bindingOld))
                    return false;

                if (!EqualityHelper.AreObjectsTheSame(bindingNew, bindingOld))
                    return false;
            }

            return true;
        }

        private static void RemoveNonexistentGroups(
            List<UserGroup> userGroups, IReadOnlyDictionary<Guid, UserGroup> groupIdToGroupMap)
        {
            // Filters into a new list and rewrites the original only when something was removed,
            // keeping the order of the surviving groups. The original list object is modified, so
            // the binding that holds it sees the result.
            var actualGroups = new List<UserGroup>(userGroups.Count);
            var somethingRemoved = false;

            foreach (var userGroup in userGroups)
            {
                // Membership is tested by group Id only, not by comparing group objects.
                if (groupIdToGroupMap.ContainsKey(userGroup.Id))
                    actualGroups.Add(userGroup);
                else
                    somethingRemoved = true;
            }

            if (somethingRemoved)
            {
                userGroups.Clear();
                userGroups.AddRange(actualGroups);
            }
        }

        /// <summary>
        /// Метод определяет идентичны ли 2 конфига и не внесены ли какие нибудь изменения в конфигурацию каналов
        /// </summary>
        /// <param name="channelsConfigOld">Старый конфиг, с кем необходимо сравнить</param>
        /// <param name="channelsConfigNew">Его аналог</param>
        /// <returns>True, если конфиги идентичные, false - если есть изменения</returns>
        private static bool AreSecChannelsTheSame(ChannelsConfig channelsConfigOld, ChannelsConfig channelsConfigNew)
        {
            // Counts are compared first; with equal counts, every channel found by id in the other
            // config and equal by value means the lists match.
            if (channelsConfigOld.SecChannelsCount != channelsConfigNew.SecChannelsCount)
                return false;
            foreach (var chDef in channelsConfigOld.SecChannels)
            {
                var chDefNew = channelsConfigNew.GetChannel(chDef.Id);
                if (chDefNew == null)
                    return false;
                if (!EqualityHelper.AreObjectsTheSame(chDef, chDefNew))
                    return false;
            }
            return true;
        }

        private static bool AreTimeZoneSettingsChanged(CommonConfig newConfig, CommonConfig oldConfig)
        {
            if (newConfig.ConsiderTimeZones != oldConfig.ConsiderTimeZones)
                return true;
            // Only servers of the new config are walked: a new server or a changed TimeZoneId
            // counts as a change, while a server removed in the new config is not detected here.
            foreach (var server in newConfig.Servers)
            {
                var oldServer = oldConfig.Servers.FirstOrDefault(s => s.Id == server.Id);
                if (oldServer == null || oldServer.TimeZoneId != server.TimeZoneId)
                    return true;
            }

            return false;
        }


        /// <summary>
        /// Проверяет, сменилось ли что-нибудь на MediaServer, который видеоклиент активизирует при активации видеоканала
        /// </summary>
        /// <param name="oldConfig">Старый конфиг</param>
        /// <param name="newConfig">Новый конфиг</param>
        /// <param name="channelId">Id канала, для которого выполняется проверка</param>
        /// <returns>True, если менялись параметры сервера видеопотоков, false - если все в порядке</returns>
        private static bool IsDifferentServerInfoOnChannel(CommonConfig oldConfig, CommonConfig newConfig, Guid channelId)
        {
            Dictionary<Guid, ChannelBindings> newChannelsBindings = newConfig.ChannelsBindings;
            Dictionary<Guid, ChannelBindings> oldChannelsBindings = oldConfig.ChannelsBindings;

            // Missing binding data on either side is reported as a server change.
            if (newChannelsBindings == null || oldChannelsBindings == null)
                return true;

            var oldServers = oldConfig.Servers;
            var newServers = newConfig.Servers;

            // The indexers throw KeyNotFoundException for an absent id; the only caller passes ids
            // present in both dictionaries.
            var newChannelBindings = newChannelsBindings[channelId];
            var oldChannelBindings = oldChannelsBindings[channelId];

            if (newChannelBindings == null || oldChannelBindings == null)
                return true;

            Guid newServerId = newChannelBindings.ServerId;
            Guid oldServerId = oldChannelBindings.ServerId;

            // A channel moved to another server is a change; on the same server only the Port is
            // compared, and other server fields are ignored.
            if (newServerId != oldServerId)
                return true;

            SecServer newServer = newServers.FirstOrDefault(server => server.Id == newServerId);
            SecServer oldServer = oldServers.FirstOrDefault(server => server.Id == oldServerId);
            
            if (newServer == null || oldServer == null)
                return true;

            if (newServer.Port != oldServer.Port)
                return true;

            return false;
        }

        /// <summary>
        /// Метод определяет, различаются ли права 2 групп у них в старом и новом конфигах
        /// </summary>
        /// <param name="oldConfig">Старый конфиг</param>
        /// <param name="newConfig">Новый конфиг</param>
        /// <param name="oldUserGroup">Группа старого конфига</param>
        /// <param name="newUserGroup">Группа в новом конфиге</param>
        /// <returns>True, если права на каком-либо канале изменились.</returns>
        private static bool IsDifferentRightsOnChannels(CommonConfig oldConfig,
            CommonConfig newConfig, UserGroup oldUserGroup, UserGroup newUserGroup)
        {
            if (oldConfig == null)
                throw new ArgumentNullException("oldConfig");
            if (newConfig == null)
                throw new ArgumentNullException("newConfig");

            // Перебираем все каналы старого конфига
            foreach (var oldChannelDef in oldConfig.ChannelsConfig.SecChannels)
            {
                // Channels removed in the new config are skipped, and channels that exist only in
                // the new config are not visited.
                Guid channelId = oldChannelDef.Id;
                var newChCfg = newConfig.ChannelsConfig.SecChannels.Any(value => value.Id == channelId);
                if (!newChCfg)
                    // Проверка прав актуальна только для существующих каналов. Если канала (или конфига) нету,
                    // значит все эти каналы для этих групп - запрещены
                    continue;

                // Проверка архивного права
                bool changedRightArchive = !(IsGrantedArchiveForGroup(oldConfig, oldUserGroup, channelId) ==
                                             IsGrantedArchiveForGroup(newConfig, newUserGroup, channelId));

                // Проверка оперативного права
                bool changedRightRt = !(IsGrantedRtForGroup(oldConfig, oldUserGroup, channelId) ==
                                        IsGrantedRtForGroup(newConfig, newUserGroup, channelId));

                // Rights are compared as granted or denied results, so an edit to the forbidden
                // lists that leaves this group's result unchanged is no difference. Example:
                // archive granted on channel X in old and forbidden in new gives true == false, so
                // changedRightArchive is true and the method returns true.
                if (changedRightArchive || changedRightRt)
                        return true; // Одно из прав изменено
            }
            return false;
        }
    }
}
