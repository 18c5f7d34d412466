/*
 * Answers per-camera stream questions from the channel configuration. Each call looks the camera's
 * channel up again through the injected reader, then filters its stream settings by enabled flag
 * and, where asked, by role. An unknown camera raises CameraNotFoundException, and an empty filter
 * result raises StreamTypeNotFoundException, so callers never receive an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gardalor.Config.CameraStreams
{
	public class CameraStreamSettingsProvider : ICameraStreamSettingsProvider
	{
		private readonly IChannelsConfigReader _channelsConfigReader;

		/// <summary>
		/// Fixed port per stream type, the same for every camera: Main gets 4200, up to
		/// ThirdAlternative with 4203.
		/// </summary>
		private Dictionary<StreamTypes, int> _multicastPorts = new Dictionary<StreamTypes, int>
		{
			{StreamTypes.Main, 4200},
			{StreamTypes.Alternative, 4201},
			{StreamTypes.SecondAlternative, 4202},
			{StreamTypes.ThirdAlternative, 4203}
		};
		
		
		public CameraStreamSettingsProvider(IChannelsConfigReader channelsConfigReader)
		{
			_channelsConfigReader = channelsConfigReader;
		}
		
		public StreamTypes GetAnyStreamTypeByRole(Guid cameraId, CameraStreamRole streamRole)
		{
			// First() cannot fail on an empty list here because GetAllStreamTypesByRole already
			// throws in that case; which type is picked follows the enumeration order of
			// StreamsSettings.
			return GetAllStreamTypesByRole(cameraId, streamRole).First();
		}

		public List<StreamTypes> GetAllStreamTypesByRole(Guid cameraId, CameraStreamRole streamRole)
		{
			var streamTypes = GetSecChannel(cameraId).StreamsSettings
				.Where(keyValuePair => keyValuePair.Value.StreamRoles.Contains(streamRole) && 
					keyValuePair.Value.IsEnabled)
				.Select(keyValuePair => keyValuePair.Key)
				.ToList();

			if (!streamTypes.Any())
			{
				throw new StreamTypeNotFoundException(cameraId, streamRole);
			}

			return streamTypes;
		}

		public List<StreamTypes> GetEnabledStreamTypes(Guid cameraId)
		{
			var streamTypes = GetSecChannel(cameraId).StreamsSettings.Where(
				keyValuePair => keyValuePair.Value.IsEnabled).
				Select(keyValuePair => keyValuePair.Key).ToList();

			if (!streamTypes.Any())
			{
				throw new StreamTypeNotFoundException(cameraId);
			}

			return streamTypes;
		}

		public CameraStreamSettings GetStreamSettings(Guid cameraId, StreamTypes streamType)
		{
			return GetSecChannel(cameraId).StreamsSettings[streamType];
		}

		public int GetMulticastPort(StreamTypes streamType)
		{
			// A stream type missing from the map makes the dictionary indexer throw
			// KeyNotFoundException.
			return _multicastPorts[streamType];
		}

		private SecChannel GetSecChannel(Guid cameraId)
		{
			ChannelFullConfig chConfig = _channelsConfigReader.FindChannelConfig(cameraId);
			if (chConfig == null)
			{
				throw new CameraNotFoundException($"Chamber {cameraId} not found in the system.");
			}
			return chConfig.ChDef;		
		}
	}
}
