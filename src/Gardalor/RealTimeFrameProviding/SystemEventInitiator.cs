using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// An event caused by the server itself (SystemInitiatorFactory): the sub-system that raised it
    /// and whether the server or the archiving raised it. The archive saves the three fields in
    /// their order.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("44A6A772-770A-4B01-BA12-6561C0FFAA2F")]
    public class SystemEventInitiator : EventInitiator
    {
        [EventFieldSaveableOrScenariesUsable(0, false, true)]
        public int SubSystem;

        [EventFieldSaveableOrScenariesUsable(1, false, true)]
        public bool IsServerInitiator;

        [EventFieldSaveableOrScenariesUsable(2, false, true)]
        public bool IsArchivingInitiator;

        public SystemEventInitiator(Guid initiatorId, SubSystemTypes subSystemType, bool serverInitiator = false, bool archivingInitiator = false)
        {
            EventInitiatorType = EventInitiatorTypes.System;
            EventInitiatorId = initiatorId;
            SubSystem = (int)subSystemType;
            IsServerInitiator = serverInitiator;
            IsArchivingInitiator = archivingInitiator;
        }

        public SubSystemTypes SubSystemType
        {
            get { return (SubSystemTypes)SubSystem; }
        }
    }
}
