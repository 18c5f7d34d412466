/*
 * Decides whether the channel bindings in a CommonConfig fit the camera limits of servers licensed
 * as Ultra, and returns the channels these checks count. Channels are gathered by matching each
 * binding's server id against the chosen servers. A face channel is one with any of three fixed
 * analyst ids attached. A set of servers whose MaxCameras total 50 or more passes regardless of
 * channels. Below 50, the whole-license check rejects only face channels, while both
 * detached-server checks reject any bound channel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Config;
public static class UltraLicenseChecks
{
	/// <summary>
	/// With no Ultra server the check passes. Example: Ultra servers with 20 and 25 cameras total
	/// 45, so the config passes only if none of their bound channels has a face analyst. Raising
	/// the 25 to 30 makes the total 50, and the config passes.
	/// </summary>
	public static bool IsConfigApplicableToUltraLicense(CommonConfig commonConfig)
	{
		List<SecServer> ultraServers = commonConfig.Servers.Where((SecServer server) => server.LicParams.ProductEdition == ProductEditions.Ultra).ToList();
		if (!ultraServers.Any())
		{
			return true;
		}
		List<Guid> ultraServerIds = ultraServers.Select((SecServer server) => server.Id).ToList();
		List<SecChannel> channels = new List<SecChannel>();
		// Each binding key is looked up as a channel before the server test, so GetChannel runs
		// for every binding, kept or not.
		foreach (KeyValuePair<Guid, ChannelBindings> binding in commonConfig.ChannelsBindings)
		{
			SecChannel channel = commonConfig.ChannelsConfig.GetChannel(binding.Key);
			Guid serverId = binding.Value.ServerId;
			if (ultraServerIds.Contains(serverId))
			{
				channels.Add(channel);
			}
		}
		int maxCameras = ultraServers.Sum((SecServer x) => x.LicParams.MaxCameras);
		return GetChannelsWithFace(channels).Count == 0 || maxCameras >= 50;
	}

	/// <summary>
	/// Considers the Ultra servers that remain after leaving out detachedServer. If their total is
	/// under 50, any channel bound to them fails the check, not only face channels.
	/// </summary>
	public static bool IsConfigApplicableWithoutDetachedServer(CommonConfig commonConfig, SecServer detachedServer)
	{
		List<SecServer> ultraServers = (from server in commonConfig.Servers
										where server.LicParams.ProductEdition == ProductEditions.Ultra && server.Id != detachedServer.Id
										select server).ToList();
		if (!ultraServers.Any())
		{
			return true;
		}
		List<Guid> ultraServerIds = ultraServers.Select((SecServer server) => server.Id).ToList();
		int num = ultraServers.Sum((SecServer x) => x.LicParams.MaxCameras);
		if (num >= 50)
		{
			return true;
		}
		List<SecChannel> channels = new List<SecChannel>();
		foreach (KeyValuePair<Guid, ChannelBindings> binding in commonConfig.ChannelsBindings)
		{
			SecChannel channel = commonConfig.ChannelsConfig.GetChannel(binding.Key);
			Guid serverId = binding.Value.ServerId;
			if (ultraServerIds.Contains(serverId))
			{
				channels.Add(channel);
			}
		}
		return !channels.Any();
	}

	/// <summary>
	/// Uses only detachedServer's own MaxCameras and its own bindings. Its edition is not checked.
	/// </summary>
	public static bool IsConfigApplicableOnDetachedServer(CommonConfig commonConfig, SecServer detachedServer)
	{
		if (detachedServer.LicParams.MaxCameras >= 50)
		{
			return true;
		}
		List<SecChannel> channels = new List<SecChannel>();
		foreach (KeyValuePair<Guid, ChannelBindings> binding in commonConfig.ChannelsBindings)
		{
			SecChannel channel = commonConfig.ChannelsConfig.GetChannel(binding.Key);
			if (binding.Value.ServerId == detachedServer.Id)
			{
				channels.Add(channel);
			}
		}
		return !channels.Any();
	}

	/// <summary>
	/// Gathers channels the same way as IsConfigApplicableToUltraLicense but returns the face
	/// channels instead of a verdict.
	/// </summary>
	public static List<SecChannel> GetChannelsOnUltraLicenseWithFace(CommonConfig commonConfig)
	{
		List<Guid> ultraServerIds = (from x in commonConfig.Servers
									 where x.LicParams.ProductEdition == ProductEditions.Ultra
									 select x.Id).ToList();
		List<SecChannel> channels = new List<SecChannel>();
		foreach (KeyValuePair<Guid, ChannelBindings> binding in commonConfig.ChannelsBindings)
		{
			SecChannel channel = commonConfig.ChannelsConfig.GetChannel(binding.Key);
			Guid serverId = binding.Value.ServerId;
			if (ultraServerIds.Contains(serverId))
			{
				channels.Add(channel);
			}
		}
		return GetChannelsWithFace(channels);
	}

	/// <summary>
	/// Like GetChannelsOnUltraLicenseWithFace, except channels bound to detachedServer are left
	/// out.
	/// </summary>
	public static List<SecChannel> GetChannelsWithFaceWithoutOneServer(CommonConfig commonConfig, SecServer detachedServer)
	{
		List<Guid> ultraServerIds = (from server in (from server in commonConfig.Servers
													 where server.LicParams.ProductEdition == ProductEditions.Ultra && server.Id != detachedServer.Id
													 select server).ToList()
									 select server.Id).ToList();
		List<SecChannel> channels = new List<SecChannel>();
		foreach (KeyValuePair<Guid, ChannelBindings> binding in commonConfig.ChannelsBindings)
		{
			SecChannel channel = commonConfig.ChannelsConfig.GetChannel(binding.Key);
			Guid serverId = binding.Value.ServerId;
			if (ultraServerIds.Contains(serverId))
			{
				channels.Add(channel);
			}
		}
		return GetChannelsWithFace(channels);
	}

	/// <summary>
	/// Returns every channel bound to detachedServer with no analyst filter. This is the same set
	/// that IsConfigApplicableOnDetachedServer rejects when the server has under 50 cameras.
	/// </summary>
	public static List<SecChannel> GetChannelsWithFaceOnDetachedServer(CommonConfig commonConfig, SecServer detachedServer)
	{
		List<SecChannel> channels = new List<SecChannel>();
		foreach (KeyValuePair<Guid, ChannelBindings> binding in commonConfig.ChannelsBindings)
		{
			SecChannel channel = commonConfig.ChannelsConfig.GetChannel(binding.Key);
			if (binding.Value.ServerId == detachedServer.Id)
			{
				channels.Add(channel);
			}
		}
		return channels;
	}

	/// <summary>
	/// A channel is kept if IsAttachedAnalyst holds for at least one of the three ids. The input
	/// order is preserved.
	/// </summary>
	private static List<SecChannel> GetChannelsWithFace(List<SecChannel> channelsOnUltraLicense)
	{
		return (from a in channelsOnUltraLicense
				where a.IsAttachedAnalyst(new Guid("74C3C7B3-21CC-440D-9AE4-8A041EADC240")) || a.IsAttachedAnalyst(new Guid("F5F3730A-715B-402D-A660-EAAE2832A613")) || a.IsAttachedAnalyst(new Guid("BB3B38A2-22D4-41B1-A577-32F2CF109F2B"))
				select a).ToList();
	}
}
