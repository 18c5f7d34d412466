/*
 * Rewrites each channel's event processor links in place. Processor ids no longer registered with
 * the plugin host are dropped and replaced by the fixed Orion processor id, but only when the last
 * unregistered id holds settings whose deserialized type name contains OrionSettings. Each
 * channel's processor list and settings are snapshotted first, so a failure puts that channel back
 * as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Util;

namespace Gardalor.Config
{
	public static class OrionSettingsRepairer
	{
		public const string OrionEventProcessorStringId = "BBC8E094-EBDD-41D0-8646-2A43ED894A5B";

		public static void RepairOrionSettings(CommonConfig commonConfig)
		{
			var orionEventProcessorGuid = new Guid(OrionEventProcessorStringId);
			// Without a plugin host or its processor map there is nothing to compare ids against,
			// so no channel is changed.
			if (ApplicationHost.PluginHost == null)
				return;

			Dictionary<Guid, PropertyDescriptorInfo> eventProcessorsMap = ApplicationHost.PluginHost.EventProcessors;
			if (eventProcessorsMap == null)
				return;

			foreach (KeyValuePair<Guid, SecChannel> secChannel in commonConfig.ChannelsConfig.secChannels)
			{
				var prevAttachedEps = new List<Guid>(secChannel.Value.AttachedEventProcessors);
				// Channels with no settings dictionary are left as they are.
				if (secChannel.Value.EventProcessorsSettings != null)
				{
					var prevEpSettings = new Dictionary<Guid, byte[]>(secChannel.Value.EventProcessorsSettings);
					try
					{
						SecChannel channel = secChannel.Value;

						List<Guid> channelAttachedEpIds = channel.AttachedEventProcessors;
						Dictionary<Guid, byte[]> channelEpSettings = channel.EventProcessorsSettings;
						List<Guid> orionEpIdsToRemove = channelAttachedEpIds.Where(attachedEventProcessor => !eventProcessorsMap.ContainsKey(attachedEventProcessor)).ToList();
						if (orionEpIdsToRemove.Count == 0)
							continue;

						// Only the last unknown id's settings decide whether the channel is
						// rewritten. Earlier unknown ids are removed along with it but never
						// inspected.
						Guid lastEpId = orionEpIdsToRemove.Last();
						if (!channelEpSettings.ContainsKey(lastEpId))
							continue;

						byte[] orionSettings = channelEpSettings[lastEpId];
						if (!SerializationHelper.TryDeserialize(orionSettings).GetType().ToString().Contains("OrionSettings"))
							continue;

						foreach (Guid orionEpIdToRemove in orionEpIdsToRemove)
						{
							channel.AttachedEventProcessors.Remove(orionEpIdToRemove);
						}

						if (!channel.AttachedEventProcessors.Contains(orionEventProcessorGuid))
							channel.AttachedEventProcessors.Add(orionEventProcessorGuid);

						// Settings of removed ids stay in the dictionary and are only copied under
						// the Orion id. An entry already stored there is kept.
						if (!channel.EventProcessorsSettings.ContainsKey(orionEventProcessorGuid))
							channel.EventProcessorsSettings.Add(orionEventProcessorGuid, orionSettings);
					}
					catch (Exception e)
					{
						LogHost.LogException(e, "Error recovering Orion ORION module settings on a channel.");
						//place an initial value if an exception occurs
						secChannel.Value.AttachedEventProcessors = prevAttachedEps;
						secChannel.Value.EventProcessorsSettings = prevEpSettings;
					}
				}
			}
		}

	}
}
