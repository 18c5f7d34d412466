/*
 * Turns a CommonConfig into the XmlConfig snapshot for one user, or for no user, in which case a
 * new UserGroup and the full channel list are used. CreateXmlConfig builds the top-level object
 * holding empty server and channel lists and an empty root security object, then the Fill helpers
 * populate those same instances in place. The resolved UserGroup drives channel visibility, the
 * security-object tree and GIS access; GIS data is attached only when the group allows it and the
 * map feature is not disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Gis.Primitives.Serializable;
using TimeZoneConverter;

namespace Gardalor.Config.XmlSerialization
{
	public static class XmlConfigPreparer
	{
		public static XmlConfig CreateXmlConfig(CommonConfig cmnConfig, User user, DisabledFeatures2 disabledFeatures)
		{
			var servers = new List<XmlServerInfo>();
			var channels = new List<XmlChannelInfo>();
			// ServerSettings may be null; each use below falls back to a default in that case.
			var serverSettings = VideoServerFacade.ServerSettings;
			GatewaySettings gatewaySettings = serverSettings?.GatewaySettings;
			var rootSecObj = new XmlSecObjectInfo();
			UserGroup userGroup = user != null ? user.Group : new UserGroup();
			// Default permissions are granted before the group is read, so canAccessGis and the
			// serialized UserGroup reflect them.
			if (AppEnvironment.ShouldGrantDefaultPermissions)
			{
				userGroup.GrantDefaultPermissions();
			}

			// This one flag gates both channel geo positions and the GisConfig section;
			// MobileDevicesCapabilities.Gis is decided separately by disabledFeatures.Gis.
			bool canAccessGis = userGroup.CanAccessGis && !disabledFeatures.IsMapDisabled;
			// Servers, Channels and RootSecObject get references that are filled after this
			// initializer; without server settings RTSP is reported disabled, MJPEG off, on TCP
			// port 554.
			XmlConfig servConfig = new XmlConfig
			{
				Id = cmnConfig.Id,
				SenderId = VideoServerFacade.ServerSenderId,
				RevNum = cmnConfig.RevNum,
				Servers = servers,
				Channels = channels, 
				RootSecObject = rootSecObj, 
				XmlProtocolVersion = 2, 
				Timestamp = cmnConfig.TimeStamp,
				ServerVersion = "3.6.84",
				ProductType = ProductContext.CurrentProduct.Name, 
				UserGroup = XmlUserGroupInfo.CreateFromUserGroup(userGroup),
				RtspServerInfo = new XmlRtspServerInfo
				{
					IsEnabled = serverSettings != null && serverSettings.RtspServerSettings.IsEnabled,
					TcpPort = serverSettings == null ? 554 : serverSettings.RtspServerSettings.Port,
					IsMjpegEnabled = serverSettings != null && serverSettings.RtspServerSettings.IsMjpegEnabled
				},
				MobileDevicesCapabilities = new MobileDevicesCapabilities
				{
					Archive = true,
					Hls = true,
					AppleMobilePush = true,
					AndroidMobilePush = true,
					Ptz = true,
					Profiles = true,
					UserScenarios = true,
					SmartAssistant = true,
					Gis = !disabledFeatures.Gis
				},
				UseTimeZones = cmnConfig.ConsiderTimeZones
			};
			// Needs servConfig to exist because it assigns MobileServerInfo on it; a null
			// gatewaySettings yields defaults, not an error.
			FillMobileServerInfo(servConfig, gatewaySettings);

			foreach (SecServer server in cmnConfig.Servers)
			{
				XmlServerInfo servInfo = new XmlServerInfo 
				{
					Id = server.Id,
					Name = server.Name,
					Url = $"{server.ServerNetworkInfo.Ip}:{server.ServerNetworkInfo.Port}",
					PrimaryIp = server.ServerNetworkInfo.Ip,
					PrimaryPort = server.ServerNetworkInfo.Port.ToString(),
					PrimarySslPort = server.ServerNetworkInfo.SslPort.ToString(),
					SecondaryIp = server.ServerNetworkInfo.ExternalIp,
					SecondaryPort = server.ServerNetworkInfo.ExternalPort.ToString(),
					SecondarySslPort = server.ServerNetworkInfo.ExternalSslPort.ToString(),
				};
				servers.Add(servInfo);
			}
			// canAccessGis is passed as attachChannelPosition, so channels carry geo positions
			// only when GIS is allowed.
			FillChannels(cmnConfig, user, channels, canAccessGis);
			FillRootXmlSecObject(cmnConfig, rootSecObj, userGroup);
			if (canAccessGis)
			{
				FillGisConfig(cmnConfig, servConfig);
			}
			return servConfig;
		}

		/// <summary>
		/// Returns the channel's current UTC offset in hours, e.g. 5.5 for a zone at UTC+05:30.
		/// With ConsiderTimeZones off the process's local zone is used; otherwise the channel's
		/// custom zone id, or else the zone of its bound server, resolved through TZConvert, with a
		/// fallback to local on a blank id, missing server or unknown id.
		/// </summary>
		public static double GetChannelTimeZoneOffset(SecChannel secChannel, CommonConfig commonConfig)
		{
			TimeZoneInfo timeZoneInfo = TimeZoneInfo.Local;
			if (commonConfig.ConsiderTimeZones)
			{
				if (secChannel.UseCustomTimeZone)
				{
					// A failed TryGetTimeZoneInfo still writes its out parameter, so timeZoneInfo
					// must be reset to Local afterwards.
					if (string.IsNullOrWhiteSpace(secChannel.CustomTimeZoneId) || 
						!TZConvert.TryGetTimeZoneInfo(secChannel.CustomTimeZoneId, out timeZoneInfo))
					{
						timeZoneInfo = TimeZoneInfo.Local;
					}
				}
				else
				{
					SecServer server = commonConfig.GetServerByChannel(secChannel.Id);
					if (server == null || string.IsNullOrWhiteSpace(server.TimeZoneId) || 
						!TZConvert.TryGetTimeZoneInfo(server.TimeZoneId, out timeZoneInfo))
					{
						timeZoneInfo = TimeZoneInfo.Local;
					}
				}
			}

			// The offset is taken at the current instant, so it follows daylight saving changes
			// between calls.
			TimeSpan timeZoneOffset = timeZoneInfo.GetUtcOffset(DateTime.UtcNow);
			return timeZoneOffset.TotalHours;
		}

		/// <summary>
		/// With null gateway settings this gives disabled flags, port 8089, FPS limit 0, empty
		/// resolution strings and an empty Resolutions list. Exceptions are logged and swallowed;
		/// one thrown inside the initializer leaves MobileServerInfo unset.
		/// </summary>
		private static void FillMobileServerInfo(XmlConfig config, GatewaySettings gateSettings)
		{
			try
			{
				config.MobileServerInfo = new XmlMobileServerInfo()
				{
					IsEnabled = gateSettings != null && !gateSettings.ForbidGateway,
					IsProxyEnabled = gateSettings != null && !gateSettings.ForbidProxy,
					IsMobilePushEnabled = gateSettings != null && gateSettings.IsMobilePushEnabled,
					Port = gateSettings?.Port ?? 8089,
					FpsLimit = gateSettings?.FpsLimit ?? 0,
					LowResolution = gateSettings?.LowResolution == null ? string.Empty : gateSettings.LowResolution.ToString(),
					MiddleResolution = gateSettings?.MiddleResolution == null ? string.Empty : gateSettings.MiddleResolution.ToString(),
					HighResolution = gateSettings?.HighResolution == null ? string.Empty : gateSettings.HighResolution.ToString(),
					Resolutions = new List<GatewayResolution>(),
					UsePFrames = gateSettings != null && gateSettings.UsePFrames
				};

				// Resolutions are listed high to low, the reverse of the Low, Middle, High order
				// of the string properties above.
				if (gateSettings != null)
				{
					config.MobileServerInfo.Resolutions.Add(gateSettings.HighResolution);
					config.MobileServerInfo.Resolutions.Add(gateSettings.MiddleResolution);
					config.MobileServerInfo.Resolutions.Add(gateSettings.LowResolution);
				}
			}
			catch (Exception ex)
			{
				LogHost.LogException(ex, "dfkkfgkkgkdfdfldfl");
			}
		}

		/// <summary>
		/// Appends one XmlChannelInfo per channel the user may see in realtime or archive, or per
		/// configured channel when user is null, where both access flags then come out true for all
		/// channels.
		/// </summary>
		private static void FillChannels(CommonConfig cmnConfig, User user, List<XmlChannelInfo> channels, 
			bool attachChannelPosition)
		{
			var channelIdToGeoPointMap = new Dictionary<Guid, GeoPosition>();

			GisConfig gisConfig = cmnConfig.GisConfig;
			// Positions come from the plan's camera objects keyed by ChannelId; ToDictionary
			// throws ArgumentException if two camera objects share a channel id.
			if (gisConfig?.GisPlan != null && attachChannelPosition)
			{
				channelIdToGeoPointMap = gisConfig.GisPlan.Objects
						.Where(obj => obj is Gardalor.Gis.CameraObject)
						.Cast<Gardalor.Gis.CameraObject>()
						.ToDictionary(camObj => camObj.ChannelId,
							camObj => new GeoPosition
							{
								Latitude = camObj.WorldPosition.Latitude,
								Longitude = camObj.WorldPosition.Longtitude,
								Azimuth = camObj.Azimuth
							});
			}

			// These full-list defaults stand only when there is no user; otherwise they are
			// replaced by the user's permitted lists.
			List<SecChannel> secChannels = cmnConfig.ChannelsConfig.SecChannels.ToList();
			List<SecChannel> availableRealtimeChannels = cmnConfig.ChannelsConfig.SecChannels.ToList();
			List<SecChannel> availableArchiveChannels = cmnConfig.ChannelsConfig.SecChannels.ToList();
			if (user != null)
			{
				secChannels = cmnConfig.GetUserRTorArchiveChannel(user);
				availableRealtimeChannels = cmnConfig.GetUserRTChannel(user);
				availableArchiveChannels = cmnConfig.GetUserArchiveChannel(user);
			}

			IEnumerable<XmlChannelInfo> xmlChannelInfos = secChannels.Select(chDef => GetXmlChannelInfo(cmnConfig,
				chDef, availableRealtimeChannels, availableArchiveChannels, channelIdToGeoPointMap));

			channels.AddRange(xmlChannelInfos);
		}

		/// <summary>
		/// Builds one channel's entry: identity and flags, access flags found by id in the
		/// permitted lists, archive format and rotation, scenarios, analyst flags, mapped geo
		/// position or null, time zone offset, and the streams usable for web realtime.
		/// </summary>
		private static XmlChannelInfo GetXmlChannelInfo(CommonConfig cmnConfig, SecChannel chDef,
			List<SecChannel> availableRealtimeChannels, List<SecChannel> availableArchiveChannels,
			Dictionary<Guid, GeoPosition> channelIdToGeoPointMap)
		{
			var streams = new List<XmlStreamInfo>();
			var userScenariosInfo = chDef.UserScenarios.Select(
				scenario => new XmlUserScenarioInfo(scenario.Id, scenario.Name, scenario.NeedConfirmation)).
				ToList();

			// A default pair with a null Key comes back when no brand lists the device type, and
			// TryGetValue leaves devType null on a miss; interpolation writes nulls as empty, so
			// DeviceInfo can read "Brand " or " Model".
			string manufacturer = ApplicationHost.PluginHost.DeviceTypesByBrand
				.FirstOrDefault(x => x.Value.Contains(chDef.DevTypeId)).Key;

			ApplicationHost.PluginHost.DeviceModelNames.TryGetValue(chDef.DevTypeId, out var devType);
			var isHumanCountingSetAnalyst = chDef.IsAttachedAnalyst(new Guid("3FD6A594-8795-44F9-B1E1-8D53112E518C"));
			// Archive format and rotation come from the archive stream's settings whether or not
			// that stream is enabled.
			StreamTypes archiveStreamType = chDef.ArchiveStreamType;
			CameraStreamSettings archiveStreamSettings = chDef.StreamsSettings[archiveStreamType];
			var xmlStreamInfo = new XmlStreamInfo(archiveStreamType, 
				archiveStreamSettings.Parameters.StreamFormat, 
				archiveStreamSettings.RotationMode);
			
			// Streams receives the still-empty list, which the loop below fills in place;
			// Description is Base64-encoded by EscapeString.
			XmlChannelInfo channelInfo = new XmlChannelInfo
			{
				Id = chDef.Id,
				AttachedToServer = cmnConfig.ChannelsBindings[chDef.Id].ServerId,
				Name = chDef.Name,
				Description = EscapeString(chDef.Description),
				DeviceInfo = $"{manufacturer} {devType}",
				IsDisabled = chDef.IsDisabled,
				IsArchivingEnabled = chDef.ArchiveEnabled,
				IsSoundArchivingEnabled = chDef.IsSoundRecOn,
				IsSoundOn = chDef.IsSoundOn,
				AllowedRealtime = ((availableRealtimeChannels != null) &&
					(availableRealtimeChannels.Find(channel => chDef.Id == channel.Id) != null)),
				AllowedArchive = ((availableArchiveChannels != null) && 
					(availableArchiveChannels.Find(channel => chDef.Id == channel.Id) != null)),
				IsPtzOn = chDef.IsPTZ,
				IsTransmitSoundOn = chDef.IsTransmitSoundOn,
				ArchiveMode = chDef.ArchiveMode.ToString(),
				Streams = streams,
				ArchiveStreamType = archiveStreamType.ToString(),
				ArchiveVideoFormat = xmlStreamInfo.StreamFormat,
				ArchiveRotationMode = xmlStreamInfo.RotationMode,
				UserScenarios = userScenariosInfo,
				IsFaceRecOn = IsFaceAnalystEnabled(chDef),
				IsPeopleCountingOn = isHumanCountingSetAnalyst,
				GeoPosition = channelIdToGeoPointMap.ContainsKey(chDef.Id)
					? channelIdToGeoPointMap[chDef.Id]
					: null, 
				TimeZoneOffset = GetChannelTimeZoneOffset(chDef, cmnConfig)
			};

			// Only enabled streams whose roles include WebClientRealtime are listed, in
			// StreamsSettings enumeration order.
			List<StreamTypes> stTypes = chDef.StreamsSettings
				.Where(keyValuePair => keyValuePair.Value.IsEnabled)
				.Select(keyValuePair => keyValuePair.Key)
				.ToList();

			foreach (StreamTypes streamTypeKey in stTypes)
			{
				CameraStreamSettings settings = chDef.StreamsSettings[streamTypeKey];
				if (settings.StreamRoles.Contains(CameraStreamRole.WebClientRealtime))
				{
					XmlStreamInfo xmlArhiveStreamInfo = new XmlStreamInfo(
						streamTypeKey, 
						settings.Parameters.StreamFormat,
						settings.RotationMode);
					streams.Add(xmlArhiveStreamInfo);
				}
			}
			return channelInfo;
		}

		/// <summary>
		/// True when each channel of the object is forbidden for both archive and realtime and each
		/// descendant is forbidden too, checked recursively. All() is true on an empty channel
		/// list, so an object without channels whose children are all forbidden, or which has none,
		/// counts as forbidden.
		/// </summary>
		private static bool IsForbiddenForUser(SecObject secObject, UserGroup userGroup,
			IDictionary<Guid, ChannelBindings> channelsBindings)
		{
			bool forbiddenForUser = secObject.channels.All(secChannel => 
				(channelsBindings[secChannel.Id].IsArchiveForbidden(userGroup)) && 
				(channelsBindings[secChannel.Id].IsRealTimeForbidden(userGroup)));

			bool allChildForbidden = true;
			foreach (SecObject child in secObject.childObjects) 
			{
				if (!IsForbiddenForUser(child, userGroup, channelsBindings))
				{
					allChildForbidden = false;
				}
			}
			return allChildForbidden && forbiddenForUser;
		}

		private static bool AllChildObjectForbidden(CommonConfig commonConfig,
			SecObject secObject, UserGroup userGroup)
		{
			Dictionary<Guid, ChannelBindings> channelsBindings = commonConfig.ChannelsBindings;
			return IsForbiddenForUser(secObject, userGroup, channelsBindings);
		}

		/// <summary>
		/// Copies the security-object tree depth-first without recursion, using two stacks pushed
		/// and popped in lockstep so each SecObject stays paired with its XML node. The root is
		/// always copied; a child is dropped with its whole subtree when AllChildObjectForbidden is
		/// true for it. Children are added to ChildSecObjects in source order before being pushed,
		/// so the reversed pop order does not change output order.
		/// </summary>
		private static void FillRootXmlSecObject(CommonConfig cmnConfig, XmlSecObjectInfo rootXmlSecObject, UserGroup userGroup)
		{
			var secObjectsStack = new Stack<SecObject>();
			var xmlSecObjectsStack = new Stack<XmlSecObjectInfo>();
			secObjectsStack.Push(cmnConfig.ChannelsConfig.RootSecObject);
			xmlSecObjectsStack.Push(rootXmlSecObject);

			while (secObjectsStack.Count > 0)
			{
				var currentSecObj = secObjectsStack.Pop();
				var currentXmlSecObj = xmlSecObjectsStack.Pop();
				currentXmlSecObj.Id = currentSecObj.Id;
				currentXmlSecObj.Name = currentSecObj.Name;
				currentXmlSecObj.ChildSecObjects = new List<XmlSecObjectInfo>();
			
				foreach (SecObject secObjChild in currentSecObj.childObjects)
				{
					if (!AllChildObjectForbidden(cmnConfig, secObjChild, userGroup))
					{
						var xmlObjChild = new XmlSecObjectInfo();
						currentXmlSecObj.ChildSecObjects.Add(xmlObjChild);
						secObjectsStack.Push(secObjChild);
						xmlSecObjectsStack.Push(xmlObjChild);
					}
				}

				// Every channel id of the object is listed, with no per-channel permission filter.
				currentXmlSecObj.ChildChannels = new List<Guid>();
				foreach (var channelsBind in currentSecObj.channels)
				{
					currentXmlSecObj.ChildChannels.Add(channelsBind.Id); 
				}
			}
		}

		/// <summary>
		/// Base64 of the UTF-8 bytes, e.g. "Hi" becomes "SGk="; null or empty input gives an empty
		/// string.
		/// </summary>
		private static string EscapeString(string str)
		{
			return string.IsNullOrEmpty(str)
				? string.Empty
				: Convert.ToBase64String(
					System.Text.Encoding.UTF8.GetBytes(str));
		}

		/// <summary>
		/// True when either of the two analyst ids below is attached to the channel.
		/// </summary>
		private static bool IsFaceAnalystEnabled(SecChannel channel)
		{
			return channel.IsAttachedAnalyst(new Guid("F5F3730A-715B-402D-A660-EAAE2832A613")) ||
				channel.IsAttachedAnalyst(new Guid("74C3C7B3-21CC-440D-9AE4-8A041EADC240"));
		}

		/// <summary>
		/// Leaves xmlConfig.GisConfig unset when the plan or its children are null.
		/// </summary>
		private static void FillGisConfig(CommonConfig config, XmlConfig xmlConfig)
		{
			var gisConfig = config.GisConfig;
			if (gisConfig.GisPlan?.Children == null)
			{
				return;
			}

			var xmlGisConfig = new XmlGisConfig
			{
				Locations = ConvertLocationToXml(gisConfig.GisPlan.Children)
			};
			xmlConfig.GisConfig = xmlGisConfig;

		}

		/// <summary>
		/// Converts overlays to Location nodes recursively, copying name, coordinates and zoom. An
		/// empty input yields null rather than an empty list, so an empty child collection gives
		/// null ChildLocations, the same as null children.
		/// </summary>
		private static List<Location> ConvertLocationToXml(IEnumerable<Gardalor.Gis.GisOverlay> gisLocations)
		{
			var locations = new List<Location>();
			foreach (var location in gisLocations)
			{
				Gardalor.Gis.OverlaySettings overlaySettings = location.OverlaySettings;
				var xmlLocation = new Location
				{
					Name = location.Name,
					Latitude = overlaySettings.WorldPosition.Latitude,
					Longitude = overlaySettings.WorldPosition.Longtitude,
					Zoom = overlaySettings.Zoom
				};
				if (location.Children != null)
				{
					xmlLocation.ChildLocations = ConvertLocationToXml(location.Children);
				}
				locations.Add(xmlLocation);
			}

			return (locations.Count > 0) ? locations : null;
		}
	}
}
