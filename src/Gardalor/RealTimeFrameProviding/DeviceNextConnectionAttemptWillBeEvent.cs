/*
 * Stream-type-related event carrying a delay in milliseconds. For example, 5000 means five
 * seconds. The value is held in a readonly field set only by the constructor.
 */
using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    [Guid("618D576C-6D13-4D9D-A157-4F31CE704BFC")]
    [GardalorSerializable]
    public class DeviceNextConnectionAttemptWillBeEvent : DeviceStreamTypeRelatedEvent
    {
        public readonly int DelayMs;

        public DeviceNextConnectionAttemptWillBeEvent(int delayMs)
        {
            this.DelayMs = delayMs;
        }
    }
}
