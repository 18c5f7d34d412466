using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Switches a channel's manual recording on or off (EnableRecordingCommand,
    /// DisableRecordingCommand). TimeInterval is how long recording stays on, in ms; -1 asks for
    /// the default.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public abstract class SwitchManualRecCommand : ChannelCommand
    {
        protected SwitchManualRecCommand()
            : base(Guid.Empty)
        {
        }

        public bool RecState { get; set; }

        public RecordInitiatorTypes Initiator { get; set; }

        /// <summary>
        /// -1 is the value when no interval was given; EnableRecordingCommand's three-argument
        /// constructor sets it from msInterval in milliseconds.
        /// </summary>
        public int TimeInterval = -1;
    }
}
