using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// An event raised by an external plugin (an analyst, ChannelEventForwarder): the plugin's id.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("E0EFC195-191E-4184-A32D-66EDA4E89A0D")]
    public class ExternalEventInitiator : EventInitiator
    {
        [EventFieldSaveableOrScenariesUsable(0, false, true)]
        public Guid ExternalPluginId;

        public ExternalEventInitiator(Guid externalPluginId)
        {
            EventInitiatorType = EventInitiatorTypes.External;
            ExternalPluginId = externalPluginId;
        }
    }
}
