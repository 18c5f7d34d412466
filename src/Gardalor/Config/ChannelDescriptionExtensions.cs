/*
 * Extension methods that read an IChannelDescription. One picks the rotation mode of the archive
 * stream, one copies the description's fields into a new SecChannel, and three ask the plugin
 * host's registered device type for capabilities and sound codecs. Those three go through
 * TryGetDevTypeRegInfo, so a channel whose DevTypeId is not registered yields false or null
 * instead of an exception.
 */
using System.Linq;

namespace Gardalor.Config
{
	public static class ChannelDescriptionExtensions
	{
		public static RotationModes GetArchiveRotationMode(this IChannelDescription channelDescription)
		{
			return channelDescription.StreamsSettings[channelDescription.ArchiveStreamType].RotationMode;
		}

		public static SecChannel ConstructSecChannel(this IChannelDescription channelDescription)
		{
			// AttachedAnalysts is copied into a new list with ToList, so adding to or removing
			// from AttachedAnalystsForEditing does not change the description's own collection.
			var secChannel = new SecChannel
			{
				Id = channelDescription.Id,
				Name = channelDescription.Name,
				IsUseDeviceArchive = channelDescription.IsUseDeviceArchive,
				DevTypeId = channelDescription.DevTypeId,
				DeviceArchiveSynchronization = channelDescription.DeviceArchiveSynchronization,
				DeviceStorageType = channelDescription.DeviceStorageType,
				ArchiveEnabled = channelDescription.ArchiveEnabled,
				IsIndexatorEnabled = channelDescription.IsIndexatorEnabled,
				IsLegacyInteractiveSearchEnabled = channelDescription.IsLegacyInteractiveSearchEnabled,
				IsDisabled = channelDescription.IsDisabled,
				IsLegacyFaceDetectorEnabled = channelDescription.IsLegacyFaceDetectorEnabled,
				IsPTZ = channelDescription.IsPTZ,
				IsSoundOn = channelDescription.IsSoundOn,
				IsSoundRecOn = channelDescription.IsSoundRecOn,
				IsTransmitSoundOn = channelDescription.IsTransmitSoundOn,
				Ip = channelDescription.Ip,
				AttachedAnalystsForEditing = channelDescription.AttachedAnalysts.ToList(),
				MainStreamRotationMode = channelDescription.MainStreamRotationMode,
				ArchiveStreamType = channelDescription.ArchiveStreamType
			};

			return secChannel;
		}

		public static bool DeviceSupportsCapability(this IChannelDescription channelDescription, IpDevices.Registration.DevType_Capabilities capability)
		{
			if (!TryGetDevTypeRegInfo(channelDescription, out var device))
				return false;

			// HasFlag is true only when every bit of capability is also set in the device's
			// capabilities. A zero capability yields true for any registered device.
			return device.Capabilities.HasFlag(capability);
		}

		public static IpDevices.OutputSoundCodecs.OutputSoundCodec GetOutputSoundCodec(this IChannelDescription channelDescription, RealTimeFrameProviding.ConnectionParameters conParams)
		{
			if (!TryGetDevTypeRegInfo(channelDescription, out var device))
				return null;

			return device.GetOutputSoundCodec(conParams);
		}

		public static IpDevices.OutputSoundCodecs.OutputSoundCodec GetSupportedOutputSoundCodec(this IChannelDescription channelDescription)
		{
			if (!TryGetDevTypeRegInfo(channelDescription, out var device))
				return null;

			return device.SupportedOutputSoundCodec;
		}

		static bool TryGetDevTypeRegInfo(this IChannelDescription channelDescription, out IpDevices.Registration.DevType_RegInfo device)
		{
			device = null;
			// ContainsKey is checked before indexing, so an unregistered type returns false with
			// device left null rather than throwing.
			if (!ApplicationHost.PluginHost.DevTypes.ContainsKey(channelDescription.DevTypeId))
				return false;

			device = ApplicationHost.PluginHost.DevTypes[channelDescription.DevTypeId];
			return true;
		}
	}
}
