using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// An event caused by a scenario. The archive restores it without a constructor (EventInitiatorCompiler).
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("B40E6581-9EF4-4485-A593-F121666277A8")]
    public class ScenarioEventInitiator : EventInitiator
    {
        public ScenarioEventInitiator(Guid initiatorId)
        {
            EventInitiatorType = EventInitiatorTypes.Scenario;
            EventInitiatorId = initiatorId;
        }
    }
}
