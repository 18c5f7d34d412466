/*
 * Builds the protocol-version-2 configuration snapshot a client receives, from the server's common
 * configuration and the requesting user. CreateXmlConfig fills the header, RTSP and mobile
 * settings, then hands the shared channel list to FillChannels and the root security node to
 * FillRootXmlSecObject. The channel list is filtered by the user, while the security-object tree
 * is pruned by the user group. When authorization is disabled, the user group is a fresh one
 * granted everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

using Gardalor;
using Gardalor.Config;
using Gardalor.ClientServer.RawProcessors;

/// <summary>
/// Формирует конфигурацию в соответствии протоколом 2 версии
/// </summary>
public static class ConfigXmlBuilder
{
    /// <summary>
    /// Формирует класс XmlConfig заполняя его данными из конфигурации
    /// </summary>
    public static XmlConfig CreateXmlConfig(CommonConfig cmnConfig, User user)
    {
        var xmlServers = new List<XmlServerInfo>();   // Представление серверов
        var xmlChannels = new List<XmlChannelInfo>(); // Представление каналов
        // Server settings may be absent; every field read from them below falls back to a default,
        // so a null srvSettings yields RTSP disabled on port 554 and a mobile gateway disabled on
        // port 8089.
        var srvSettings = FeatureFlags.ServerSettings;
        var gtwSettings = srvSettings == null ? null : srvSettings.GatewaySettings;

        var rootSecObject = new XmlSecObjectInfo();
        // A request without a user, or with authorization disabled, gets a fresh UserGroup.
        var userGroup = user != null && !Globals.AuthorizationDisabled ? user.Group : new UserGroup();
        if (Globals.AuthorizationDisabled)
        {
            // GrantAll changes the group object itself. Here that is always a fresh instance.
            userGroup.GrantAll();
        }
        var xmlConfig = new XmlConfig
        {
            Id = cmnConfig.Id, // ConfigID - UID конфигурации документа
            SenderId = FeatureFlags.ServerId, // "Называние сервера дает его UID, инициализируемый с 1 запуска"
            RevNum = cmnConfig.RevNum, // Ревизионный счетчик конфигурации
            Servers = xmlServers, // Представление серверов
            Channels = xmlChannels, // Представление каналов
            RootSecObject = rootSecObject,
            XmlProtocolVersion = 2,
            Timestamp = cmnConfig.TimeStamp,
            ServerVersion = ServerIdentity.Version.Version,
            ProductType = ServerIdentity.Version.Name,
            UserGroup = userGroup,
            RtspServerInfo = new XmlRtspServerInfo
            {
                IsEnabled = srvSettings != null && srvSettings.RtspServerSettings.IsEnabled,
                TcpPort = srvSettings == null ? 554 : srvSettings.RtspServerSettings.Port,
                IsMjpegEnabled = srvSettings != null && srvSettings.RtspServerSettings.IsMjpegEnabled
            },
            MobileDevicesCapabilities = new MobileDevicesCapabilities
            {
                Archive = true,
                Hls = true,
                AppleMobilePush = true,
                AndroidMobilePush = true,
                Ptz = true
            }
        };
        // Exceptions here are logged and swallowed. If one happens inside the object initializer,
        // MobileServerInfo is never assigned, and the rest of the config is still built.
        FillMobileServerInfo(xmlConfig, gtwSettings);
        foreach (var srv in cmnConfig.Servers)
        {
            // Url joins address and port with a colon, so Ip "srv1" and Port 8800 give
            // "srv1:8800".
            var xmlSrvInfo = new XmlServerInfo { Id = srv.Id, Name = srv.Name, Url = string.Format("{0}:{1}", srv.Ip, srv.Port) };
            xmlServers.Add(xmlSrvInfo);
        }
        // Channels are filtered by the user object rather than the group. With authorization
        // disabled but a user given, the per-user lists below still apply.
        FillChannels(cmnConfig, user, xmlChannels);
        FillRootXmlSecObject(cmnConfig, rootSecObject, userGroup);         // Представление Security Objects
        return xmlConfig;
    }

    /// <summary>
    /// Заполняет информацию о мобильном сервере
    /// </summary>
    private static void FillMobileServerInfo(XmlConfig config, GatewaySettings srvSetts)
    {
        try
        {
            config.MobileServerInfo = new XmlMobileServerInfo
            {
                IsEnabled = srvSetts != null && !srvSetts.ForbidGateway,
                IsProxyEnabled = srvSetts != null && !srvSetts.ForbidProxy,
                IsMobilePushEnabled = srvSetts != null && srvSetts.IsMobilePushEnabled,
                Port = srvSetts != null ? srvSetts.Port : 8089,
                FpsLimit = (srvSetts != null && srvSetts.FpsLimit !=null) ? srvSetts.FpsLimit.Value : 0,
                UsePFrames = srvSetts != null && srvSetts.UsePFrames,
                LowResolution = srvSetts == null ? string.Empty : (srvSetts.LowResolution == null ? string.Empty : srvSetts.LowResolution.ToString()),
                MiddleResolution = srvSetts == null ? string.Empty : (srvSetts.MiddleResolution == null ? string.Empty : srvSetts.MiddleResolution.ToString()),
                HighResolution = srvSetts == null ? string.Empty : (srvSetts.HighResolution == null ? string.Empty : srvSetts.HighResolution.ToString()),
                Resolutions = new List<GatewayResolution>()
            };
            // Resolutions are listed high, middle, low and added as they are, without the
            // null-to-empty conversion the string fields above get.
            if (srvSetts != null)
            {
                config.MobileServerInfo.Resolutions.Add(srvSetts.HighResolution);
                config.MobileServerInfo.Resolutions.Add(srvSetts.MiddleResolution);
                config.MobileServerInfo.Resolutions.Add(srvSetts.LowResolution);
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "dfkkfgkkgkdfdfldfl");
        }
    }

    /// <summary>
    /// Формирует конфигурацию Channels для работы во клиенте
    /// </summary>
    private static void FillChannels(CommonConfig cmnConfig, User user, List<XmlChannelInfo> channels)
    {
        // Three separate lists: every channel shown, those allowed for realtime, and those allowed
        // for archive. Without a user, all three hold every channel, so each channel gets both
        // permission flags set.
        var chCollection = cmnConfig.ChannelsConfig.SecChannels.ToList();
        var availableRealtimeChannels = cmnConfig.ChannelsConfig.SecChannels.ToList();
        var availableArchiveChannels = cmnConfig.ChannelsConfig.SecChannels.ToList();

        // Если был запрос конфигурации от определенного пользователя 
        if (user != null)
        {
            chCollection = cmnConfig.GetUserRTorArchiveChannel(user);
            availableRealtimeChannels = cmnConfig.GetUserRTChannel(user);
            availableArchiveChannels = cmnConfig.GetUserArchiveChannel(user);
        }

        // Select is lazy, so GetXmlChannelInfo runs for each channel only when AddRange enumerates
        // it.
        var chCollectionXmlInfo = chCollection.Select(chDef => GetXmlChannelInfo(cmnConfig, chDef, availableRealtimeChannels, availableArchiveChannels));

        channels.AddRange(chCollectionXmlInfo);
    }

    /// <summary>
    /// По описанию канала создает xml-представление его конфигурации
    /// </summary>
    private static XmlChannelInfo GetXmlChannelInfo(CommonConfig cmnConfig, SecChannel chDef, List<SecChannel> availableRealtimeChannels, List<SecChannel> availableArchiveChannels)
    {
        var streams = new List<XmlStreamInfo>();
     
        // Takes the key of the first supported-devices entry whose value set contains this device
        // type id.
        var serverDevType = ServiceLocator.DeviceManager.SupportedDevs.
            Where(a => a.Value.Contains(chDef.DevTypeId)).FirstOrDefault().Key;

        string devTypeName;
        // If the id is unknown, devTypeName stays null and string.Format renders it as empty, so
        // DeviceInfo becomes the key followed by a trailing space.
        ServiceLocator.DeviceManager.DevTypeIdToName.TryGetValue(chDef.DevTypeId, out devTypeName);

        // AttachedToServer comes from the channel's binding looked up by channel id. Description
        // is sent as UTF-8 Base64.
        var ch = new XmlChannelInfo
        {
            Id = chDef.Id,
            AttachedToServer = cmnConfig.ChannelsBindings[chDef.Id].ServerId,
            Name = chDef.Name,
            Description = Base64Encode(chDef.Description),
            DeviceInfo = string.Format("{0} {1}", serverDevType, devTypeName),
            IsDisabled = chDef.IsDisabled,
            IsArchivingEnabled = chDef.ArchiveEnabled,
            IsSoundArchivingEnabled = chDef.IsSoundRecOn,
            IsSoundOn = chDef.IsSoundOn
        };
        // Permission is by id match within the lists prepared in FillChannels; a null list means
        // not allowed.
        ch.AllowedRealtime = availableRealtimeChannels != null && availableRealtimeChannels.Find(channel => chDef.Id == channel.Id) != null;
        ch.AllowedArchive = availableArchiveChannels != null && availableArchiveChannels.Find(channel => chDef.Id == channel.Id) != null;
        ch.IsPtzOn = chDef.IsPTZ;
        ch.IsTransmitSoundOn = chDef.IsTransmitSoundOn;
        ch.ArchiveMode = chDef.ArchiveMode.ToString();
        ch.Streams = streams;
        ch.ArchiveStreamType = chDef.ArchiveStreamType.ToString();
        // The main stream is always the first entry. The alternative stream is appended second
        // only when UseAlternativeStream is set.
        streams.Add(new XmlStreamInfo(chDef.MainStreamSettings.StreamType,
                                      chDef.MainStreamSettings.StreamFormat,
                                      chDef.MainStreamRotationMode));
        if (chDef.UseAlternativeStream)
        {
            streams.Add(new XmlStreamInfo(chDef.AlternativeStreamSettings.StreamType,
                                          chDef.AlternativeStreamSettings.StreamFormat,
                                          chDef.AltStreamRotationMode));
        }
        return ch;
    }

    /// <summary>
    /// Проверяет запрещен ли доступ у группы к данному SecObject
    /// </summary>
    private static bool IsForbiddenForUser(SecObject secObject, UserGroup userGroup, IDictionary<Guid, ChannelBindings> channelsBindings)
    {
        // All on an empty channel list is true, so an object with no channels counts as forbidden
        // at this level. A channel counts only when the group is in both its archive and realtime
        // forbidden sets.
        var secObjectAllChildsForbidden = secObject.channels.All(secChannel => channelsBindings[secChannel.Id].ForbiddenGroupsArchive.Contains(userGroup) && channelsBindings[secChannel.Id].ForbiddenGroupsRT.Contains(userGroup));

        bool childsForbidden = true;
        // Recurses through the whole subtree; a single non-forbidden descendant keeps this object
        // visible. Example: an object with no channels whose only child has one channel forbidden
        // for archive but not realtime returns false.
        foreach (var childSecobject in secObject.childObjects)
        {
            if (!IsForbiddenForUser(childSecobject, userGroup, channelsBindings))
            {
                childsForbidden = false;
            }
        }
        // An object with neither channels nor children is always forbidden and is therefore
        // pruned.
        return childsForbidden && (secObjectAllChildsForbidden);
    }

    /// <summary>
    /// Все ли дочерние объекты запрещены для данной группы
    /// </summary>
    private static bool AllChildObjectForbidden(CommonConfig commonConfig, SecObject secObject, UserGroup userGroup)
    {
        // Pulls the binding map out of the config so the recursive check does not need the whole
        // config.
        var channelsBindings = commonConfig.ChannelsBindings;
        return IsForbiddenForUser(secObject, userGroup, channelsBindings);
    }

    /// <summary>
    /// Формирует конфигурацию Security Objects для работы во клиенте
    /// </summary>
    private static void FillRootXmlSecObject(CommonConfig cmnConfig, XmlSecObjectInfo rootXmlSecObject, UserGroup userGroup)
    {
        // Iterative depth-first walk with two stacks kept in lockstep: each push of a source node
        // is paired with the push of the XML node it fills, so each pop yields a matching pair.
        var secObjects = new Stack<SecObject>();
        var xmlSecObjects = new Stack<XmlSecObjectInfo>();
        secObjects.Push(cmnConfig.ChannelsConfig.RootSecObject);
        xmlSecObjects.Push(rootXmlSecObject);
        while (secObjects.Count > 0)
        {
            var secObject = secObjects.Pop();
            var xmlSecObject = xmlSecObjects.Pop();

            // The root is always emitted, even when everything beneath it is forbidden.
            xmlSecObject.Id = secObject.Id;
            xmlSecObject.Name = secObject.Name;
            // Each child's XML node is added to the list before its subtree is visited, so the
            // child order matches the source even though the stack visits children in reverse.
            xmlSecObject.ChildSecObjects = new List<XmlSecObjectInfo>();

            foreach (var childSecObject in secObject.childObjects)
            {
                // Runs a full subtree check for every child at every level, so deep trees repeat
                // work; a skipped child drops its whole subtree.
                if (AllChildObjectForbidden(cmnConfig, childSecObject, userGroup))
                {
                    continue;
                }

                var childXmlSecObject = new XmlSecObjectInfo();
                xmlSecObject.ChildSecObjects.Add(childXmlSecObject);

                secObjects.Push(childSecObject);
                xmlSecObjects.Push(childXmlSecObject);
            }

            xmlSecObject.ChildChannels = new List<Guid>();
            // All channels of a visible object are listed without per-user filtering. Access per
            // channel is carried by AllowedRealtime and AllowedArchive instead.
            foreach (var secChannel in secObject.channels)
            {
                xmlSecObject.ChildChannels.Add(secChannel.Id);
            }
        }
    }

    private static string Base64Encode(string s)
    {
        // Null and empty input both give an empty string rather than throwing.
        if (string.IsNullOrEmpty(s))
        {
            return string.Empty;
        }
        // Example: "Hi" becomes bytes 0x48 0x69, which encode to "SGk=".
        var utf8Bytes = Encoding.UTF8.GetBytes(s);
        return Convert.ToBase64String(utf8Bytes);
    }
}
