using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// An event caused by a user scenario that a user ran. The archive restores it without a constructor (EventInitiatorCompiler).
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("2C032BF7-FE0F-4F82-8A97-EBA71C685E64")]
    public class UserScenarioEventInitiator : EventInitiator
    {
        public UserScenarioEventInitiator(Guid initiatorId)
        {
            EventInitiatorType = EventInitiatorTypes.UserScenario;
            EventInitiatorId = initiatorId;
        }
    }
}
