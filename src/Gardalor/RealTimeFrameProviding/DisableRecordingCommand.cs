/*
 * Command that switches a channel's manual recording off: both constructors set RecState to false,
 * and the second also sets ChannelId and Initiator.
 */
using System;

namespace Gardalor.RealTimeFrameProviding {
	/// <summary>
	/// Команда остановки ручной записи канала
	/// </summary>
	[Serializable]
	[GardalorSerializable(25)]
	public class DisableRecordingCommand : SwitchManualRecCommand {

		public DisableRecordingCommand() {
			RecState = false;
		}
		
		public DisableRecordingCommand(Guid channelId, RecordInitiatorTypes initiator) {
			Initiator = initiator;
			ChannelId = channelId;
			RecState = false;
		}
	}
}
