/*
 * Command that switches a channel's manual recording on: every constructor sets RecState to true,
 * the overloads also set ChannelId and Initiator, and the last one copies msInterval into
 * TimeInterval.
 */
using System;

namespace Gardalor.RealTimeFrameProviding {
	/// <summary>
	/// Команда запуска ручной записи канала
	/// </summary>
	[Serializable]
	[GardalorSerializable(24)]
	public class EnableRecordingCommand : SwitchManualRecCommand {

		public EnableRecordingCommand() {
			RecState = true;
		}

		public EnableRecordingCommand(Guid channelId, RecordInitiatorTypes initiator) {
			ChannelId = channelId;
			Initiator = initiator;
			RecState = true;
		}

		public EnableRecordingCommand(Guid channelId, RecordInitiatorTypes initiator, int msInterval) {
			Initiator = initiator;
			RecState = true;
			ChannelId = channelId;
			TimeInterval = msInterval;
		}
	}
}
