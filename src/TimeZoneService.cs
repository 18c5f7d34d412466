/*
 * Resolves time zones for cameras and servers from the common config, which is fetched again on
 * every call. If no config exists, results fall back to TimeZoneInfo.Local. Camera and zone-list
 * results also fall back to Local when ConsiderTimeZones is off. A camera's zone is its channel's
 * custom zone, else its server's zone, else Local. GetTimezoneOrNull resolves ids through
 * TZConvert and returns Local for a blank id or an id that fails to resolve, logging the failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.Config;
using Gardalor.Config.CameraStreams;
using TimeZoneConverter;

public class TimeZoneService : IService, ITimeZoneService
{
	private readonly ICommonConfigReader _commonConfigReader;

	public TimeZoneService(ICommonConfigReader commonConfigReader)
	{
		_commonConfigReader = commonConfigReader;
	}

	bool ITimeZoneService.ConsiderTimeZones
	{
		get
		{
			if (!_commonConfigReader.ConfigExists)
			{
				return false;
			}

			var commonConfig = _commonConfigReader.GetCommonConfig();
			return commonConfig.ConsiderTimeZones;
		}
	}

	List<TimeZoneInfo> ITimeZoneService.AllUsedTimeZones
	{
		get
		{
			if (!_commonConfigReader.ConfigExists)
			{
				return new List<TimeZoneInfo> { TimeZoneInfo.Local };
			}

			var commonConfig = _commonConfigReader.GetCommonConfig();
			if (!commonConfig.ConsiderTimeZones)
			{
				return new List<TimeZoneInfo> { TimeZoneInfo.Local };
			}

			// Channels count only when UseCustomTimeZone is set, while every server contributes a
			// zone, and a blank server id contributes Local.
			var channelTimeZones = commonConfig.ChannelsConfig.SecChannels
				.Where(ch => ch.UseCustomTimeZone)
				.Select(ch => GetTimezoneOrNull(ch.CustomTimeZoneId));

			var serverTimezones = commonConfig.Servers
				.Select(srv => GetTimezoneOrNull(srv.TimeZoneId));

			return channelTimeZones.Union(serverTimezones)
				.Distinct()
				.OrderBy(tz => tz.BaseUtcOffset)
				.ToList();
		}
	}

	public virtual TimeZoneInfo GetCameraTimeZoneOrLocal(Guid cameraId)
	{
		if (!_commonConfigReader.ConfigExists)
		{
			return TimeZoneInfo.Local;
		}

		var commonConfig = _commonConfigReader.GetCommonConfig();
		if (!commonConfig.ConsiderTimeZones)
		{
			return TimeZoneInfo.Local;
		}

		var sChannel = commonConfig.ChannelsConfig.GetChannel(cameraId);
		if (sChannel == null)
		{
			// An id missing from the channels config is an error here, not a fallback to Local.
			throw new CameraNotFoundException(
				string.Format(
					"It is impossible to get the chamber time zone with id ={0}."
					+ "The camera is absent in the configuration. {{C85C2943-8253-45C6-B402-0359FE6A975C}}", cameraId));
		}

		var timeZone = TimeZoneInfo.Local;
		if (sChannel.UseCustomTimeZone)
		{
			// A custom channel zone wins over the server's zone, and a blank custom id gives
			// Local.
			timeZone = GetTimezoneOrNull(sChannel.CustomTimeZoneId);
			return timeZone;
		}

		var server = commonConfig.GetServerByChannel(cameraId);
		if (string.IsNullOrWhiteSpace(server.TimeZoneId))
		{
			return timeZone;
		}

		timeZone = GetTimezoneOrNull(server.TimeZoneId);
		return timeZone;
	}

	public virtual TimeZoneInfo GetServerTimeZoneOrDefault(Guid serverId)
	{
		if (!_commonConfigReader.ConfigExists)
		{
			return TimeZoneInfo.Local;
		}

		var server = _commonConfigReader.GetCommonConfig().GetServer(serverId);

		// A missing config gives Local, but an unknown server or a null TimeZoneId gives null. A
		// blank but non-null id gives Local. ConsiderTimeZones is not checked here.
		return server?.TimeZoneId == null
			? null
			: GetTimezoneOrNull(server.TimeZoneId);
	}

	private TimeZoneInfo GetTimezoneOrNull(string timeZoneId)
	{
		if (string.IsNullOrWhiteSpace(timeZoneId))
		{
			return TimeZoneInfo.Local;
		}

		try
		{
			return TZConvert.GetTimeZoneInfo(timeZoneId);
		}
		catch (Exception ex)
		{
			LogHost.LogException(ex,
				"It is impossible to get a time zone with id =" + timeZoneId + "We use local. {89C4C589-5F27-4D0F-B194-A962AA2F067B}");
			return TimeZoneInfo.Local;
		}
	}
}
